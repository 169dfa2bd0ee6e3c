/* Stand-in for the IDE's native bccide.dll, export CppShouldCompile (called by
   TCDependencyCheck through P/Invoke). Built as a shared object named bccide.dll so Mono finds
   it beside the task assembly. It answers from the files' dates: 1 (compile) when the object file
   is missing or older than the source or than a header the source names in #include "...";
   0 (up to date) otherwise; 2 (undefined) when the source cannot be read. */
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>

static int newer(const char *path, time_t than)
{
    struct stat st;
    return stat(path, &st) == 0 && st.st_mtime > than;
}

int CppShouldCompile(const char *cppName, const char *objName)
{
    struct stat obj;
    char line[4096], header[4096];
    FILE *f = fopen(cppName, "r");
    int result;
    if (f == NULL)
        return 2;
    if (stat(objName, &obj) != 0 || newer(cppName, obj.st_mtime)) {
        fclose(f);
        return 1;
    }
    result = 0;
    while (result == 0 && fgets(line, sizeof line, f) != NULL) {
        char *inc = strstr(line, "#include \"");
        char *end;
        if (inc == NULL)
            continue;
        inc += 10;
        end = strchr(inc, '"');
        if (end == NULL)
            continue;
        *end = '\0';
        /* headers are looked up beside the source */
        strncpy(header, cppName, sizeof header - 1);
        header[sizeof header - 1] = '\0';
        {
            char *slash = strrchr(header, '/');
            size_t dirlen = slash ? (size_t)(slash - header + 1) : 0;
            snprintf(header + dirlen, sizeof header - dirlen, "%s", inc);
        }
        if (newer(header, obj.st_mtime))
            result = 1;
    }
    fclose(f);
    return result;
}
