using System;
using System.Windows;

namespace SAPB1
{
    public class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Started on its own, the window opens with an empty client path.
            MainWindow f = new MainWindow(e.Args.Length > 0 ? e.Args[0] : "");
            if (e.Args.Length <= 1)
            {
                f.Show();
            }
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            this.Startup += new System.Windows.StartupEventHandler(this.Application_Startup);
        }

        [System.STAThread()]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
