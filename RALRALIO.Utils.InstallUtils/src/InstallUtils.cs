/*
 * Runs the install and uninstall hooks for a product: on uninstall it shows a modal dialog asking
 * the user why, emails that reason with machine, version and license details, then closes the
 * running processes of the product's assembly. On install it emails a short notice. Both mails go
 * over SMTP with credentials read from the static settings at send time. StartInstalledProduct
 * launches the calling assembly from its own folder. Failures in shutdown, launch and uninstall
 * reporting go to the ErrorReporter logger, tagged with the running version.
 */
namespace RALRALIO.Utils.InstallUtils
{
    using System;
    using System.Configuration;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Net.Mail;
    using System.Reflection;
    using RALRALIO.Utils;
    using RALRALIO.Utils.ErrorReporting;
    using RALRALIO.Utils.UpdateUtils;
    using RALRALIO.Utils.Licensing;
    
    /// <summary>
    /// Handles the installation and uninstallation of products
    /// </summary>
    public class InstallUtils
    {
        // The mail account is a setting of this library's .config file.
        private static KeyValueConfigurationCollection settings = ConfigurationManager.OpenExeConfiguration(typeof(InstallUtils).Assembly.Location).AppSettings.Settings;

        /// <summary>
        /// Asks for information from the user about why they are uninstalling
        /// Sends that information to RALRALIO
        /// Shuts down the running instances of the uninstalled product
        /// </summary>
        public static void PrepareCleanUninstall(String product, Type uninstallee)
        {
            // The dialog is modal, so the reason is gathered and sent before any process is
            // closed, and the product keeps running while the user answers.
            PollUninstallReason(product);

            ShutdownRunningProcess(product, uninstallee);
        }

        /// <summary>
        /// Send an install notification
        /// </summary>
        public static void NotifyInstall(String product)
        {
            SendInstallNotification(product);
        }

        /// <summary>
        /// Shut down all instances of the given assembly.
        /// </summary>
        private static void ShutdownRunningProcess(String product, Type uninstallee)
        {
            try
            {
                // Processes are matched on the uninstallee assembly's simple name; for example, an
                // assembly named App matches a process whose ProcessName is App, because
                // ProcessName leaves out the .exe extension.
                String executableName = Assembly.GetAssembly(uninstallee).GetName().Name;
                Process[] processes = Process.GetProcesses();
                processes.ForEach(
                    delegate(Process p)
                    {
                        if (p.ProcessName.Equals(executableName))
                        {
                            // CloseMainWindow only asks the window to close. Each match gets up to
                            // one second to exit, and one still running after that is left as it
                            // is while the loop moves on.
                            p.CloseMainWindow();
                            p.WaitForExit(1000);
                        }
                    }
                );

            }
            catch (Exception e)
            {
                ErrorReporter.ErrorLogger()(ErrorReporter.ErrorMessage(e, UpdateDownloader.RunningVersion().ToString()));
            }
        }

        public static void StartInstalledProduct()
        {
            // Declared outside the try so the catch can put whatever location was reached into the
            // error report.
            String installedLocation = "";
            try
            {
                // GetCallingAssembly gives the assembly whose code called this method, so the
                // product must call it directly for its own executable to be started.
                installedLocation = Assembly.GetCallingAssembly().Location;
                // The working directory is set to the executable's folder before starting it, so
                // the new process starts with its install folder as the current directory.
                System.IO.Directory.SetCurrentDirectory(Path.GetDirectoryName(installedLocation));
                Process.Start(installedLocation);

            }
            catch (Exception e)
            {
                ErrorReporter.ErrorLogger()(ErrorReporter.ErrorMessage(e, UpdateDownloader.RunningVersion().ToString(), false, installedLocation));
            }
        }

        /// <summary>
        /// Prompt the user for a reason for uninstall, and send that information to RALRALIO
        /// </summary>
        private static void PollUninstallReason(String product)
        {
            using (UninstallComments comments = new UninstallComments(product))
            {
                // These calls try to raise the dialog above the installer's windows. ShowDialog
                // then blocks until the user closes it, and only after that is Reason read.
                comments.TopLevel = true;
                comments.TopMost = true;
                comments.BringToFront();
                comments.Focus();
                comments.ShowDialog();
                try
                {
                    // The using block disposes the dialog whether or not sending succeeds.
                    SendUninstallNotification(comments.Reason, product);
                }
                catch (Exception e)
                {
                    ErrorReporter.ErrorLogger()(ErrorReporter.ErrorMessage(e, UpdateDownloader.RunningVersion().ToString()));
                }
            }
        }

        /// <summary>
        /// Sends an email with the uninstall information to RALRALIO
        /// </summary>
        /// <param name="reason"></param>
        private static void SendUninstallNotification(string reason, String product)
        {
            try
            {
                string ID = ErrorReporter.ComputerID();
                string ver = UpdateDownloader.RunningVersion().ToString();
                // Body lines are joined with \n. The time is the current moment in UTC, formatted
                // with the current culture, and the license is written as its JSON text.
                MailMessage mail = new MailMessage();
                mail.From = new MailAddress("scheduler_uninstaller@mail.example");
                mail.To.Add("uninstall@mail.example");

                mail.Subject = product + " uninstall from " + ID;
                mail.Body = "Uninstall of " + product + ":\n"
                    + "ID: " + ID + "\n"
                    + "Time: " + System.DateTime.Now.ToUniversalTime().ToString() + "\n"
                    + "Version: " + ver + "\n"
                    + "License: " + LicenseChecker.ReadLicense().ToJSON().ToString() + "\n"
                    + "\n"
                    + "Reason from user:\n"
                    + reason;
                using (mail)
                using (SmtpClient smtp = new SmtpClient("smtp.gmail.com", 587))
                {
                    // Port 587 with EnableSsl makes SmtpClient upgrade the connection with
                    // STARTTLS before it authenticates.
                    smtp.EnableSsl = true;
                    // Credentials are read from settings on each send. A missing smtpUser or
                    // smtpPassword key gives null through ?. instead of throwing.
                    smtp.Credentials = new NetworkCredential(settings["smtpUser"]?.Value, settings["smtpPassword"]?.Value);
                    smtp.Send(mail);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Sends an email with the install information to RALRALIO
        /// </summary>
        private static void SendInstallNotification(String product)
        {
            try
            {
                string ID = ErrorReporter.ComputerID();
                MailMessage mail = new MailMessage();
                mail.From = new MailAddress("scheduler_uninstaller@mail.example");
                mail.To.Add("uninstall@mail.example");

                mail.Subject = product + " install from " + ID;
                // The install notice carries only the product, machine ID and UTC time, with no
                // version, license or user text.
                mail.Body = "Install of " + product + ":\n"
                    + "ID: " + ID + "\n"
                    + "Time: " + System.DateTime.Now.ToUniversalTime().ToString();
                using (mail)
                using (SmtpClient smtp = new SmtpClient("smtp.gmail.com", 587))
                {
                    smtp.EnableSsl = true;
                    smtp.Credentials = new NetworkCredential(settings["smtpUser"]?.Value, settings["smtpPassword"]?.Value);
                    smtp.Send(mail);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
