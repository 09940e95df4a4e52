namespace HQ
{
    static class Program
    {
        /// <summary>
        /// The program starts here: MainForm makes the session (ConnMgr) and shows the login dialog.
        /// An exception a window's handler leaves unhandled gets the error dialog .NET shows by
        /// default (Continue/Quit); under Mono it would otherwise close every window.
        /// </summary>
        [System.STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.ThreadException += (inSender, inArgs) =>
            {
                using (ThreadExceptionDialog dlg = new ThreadExceptionDialog(inArgs.Exception))
                {
                    if (dlg.ShowDialog() == DialogResult.Abort)
                        Application.Exit();
                }
            };
            Application.Run(new MainForm());
        }
    }
}
