using System;

namespace DalraNor.RegAsm
{
    class Program
    {
        /// <summary>
        /// DalraNor.RegAsm register|unregister|fix [privileges]; privileges "normal" writes for
        /// the whole machine, anything else for the current user.
        /// </summary>
        static void Main(string[] args)
        {
            var addin = new RegisterAddin();
            // A missing second argument leaves privileges empty, which counts as current user;
            // only the exact text "normal" means the whole machine.
            string privileges = args.Length > 1 ? args[1] : "";
            switch (args.Length > 0 ? args[0] : "")
            {
                case "register":
                    addin.Registry_addins(RegisterAddin.keyName, RegisterAddin.GetConfig(), privileges);
                    break;
                case "unregister":
                    addin.un_register_addins(RegisterAddin.keyName, privileges);
                    break;
                case "fix":
                    // FixAddin takes a bool rather than the text: true only when privileges is
                    // exactly "normal".
                    Console.WriteLine("fix: " + addin.FixAddin(RegisterAddin.keyName, true, privileges == "normal"));
                    break;
                default:
                    Console.WriteLine("DalraNor.RegAsm register|unregister|fix [normal]");
                    // A non-zero exit code lets a calling script see that the arguments were not
                    // understood.
                    Environment.ExitCode = 1;
                    break;
            }
        }
    }
}
