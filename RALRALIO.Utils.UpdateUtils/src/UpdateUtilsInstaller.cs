/*
 * Installer hooks that register the updater's event source before installation and remove it after
 * uninstall.
 */
using System.ComponentModel;
using System.Configuration.Install;

namespace RALRALIO.Utils.UpdateUtils {
	/// <summary>
	/// RunInstaller(true) lets install tools such as installutil discover and run this class.
	/// </summary>
	[RunInstaller(true)]
	public class UpdateUtilsInstaller : Installer {
		private IContainer components;

		public UpdateUtilsInstaller() {
			InitializeComponent();
			BeforeInstall += new InstallEventHandler( UpdateUtilsInstaller_BeforeInstall );
			AfterUninstall += new InstallEventHandler( UpdateUtilsInstaller_AfterUninstall );
		}

		private void UpdateUtilsInstaller_AfterUninstall( object sender,  InstallEventArgs e ) {
			UpdateLogger.RemoveLog();
		}

		private void UpdateUtilsInstaller_BeforeInstall( object sender,  InstallEventArgs e ) {
			UpdateLogger.CreateLog();
		}

		protected override void Dispose( bool disposing ) {
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}

	}
}
