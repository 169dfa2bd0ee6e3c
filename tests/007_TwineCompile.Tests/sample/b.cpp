#include "b.h"
int b() { return B; }
