using System;
using System.Windows.Forms;

namespace FenmeBex.WorkflowMigrator
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            var console = new MigratorConsole();
            Application.Run(console.Window);
        }
    }
}
