namespace HQ
{
    static class Program
    {
        /// <summary>
        /// The program starts here: MainForm makes the session (ConnMgr) and shows the login dialog.
        /// </summary>
        [System.STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
