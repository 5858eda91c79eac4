using ValvoTec.Persistence;
using System;
using System.IO;
using System.Windows.Forms;

namespace XmlConverter {
    static class Program {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main() {

            // The database lives under CommonApplicationData in Callazo\ValvoTec. The folder is
            // created first because CreateDirectory does nothing if it already exists.
            string dbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Callazo", "ValvoTec");
            Directory.CreateDirectory(dbPath);

            // Sets |DataDirectory| for connection strings, so DatabaseContext resolves its file
            // under this folder. It must be set before any context is created.
            AppDomain.CurrentDomain.SetData("DataDirectory", dbPath);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new ImportForm());
        }
    }
}
