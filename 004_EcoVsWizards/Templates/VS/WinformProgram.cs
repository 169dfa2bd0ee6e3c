using System;
using System.Windows.Forms;

namespace $rootnamespace$
{
  static class Program
  {
    [STAThread]
    static void Main()
    {
      Application.Run(new MainForm());
    }
  }
}
