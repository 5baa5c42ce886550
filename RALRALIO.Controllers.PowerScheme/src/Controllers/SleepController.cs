/*
 * Enables hibernation once, when the type is first initialized, which both derived controllers
 * force.
 */
using System.Windows.Forms;
using Newtonsoft.Json;
using RALRALIO.Utils;
using RALRALIO.Utils.GUI;
using RALRALIO.Utils.PowerScheme;
using Utils.MessageBoxExLib;

namespace RALRALIO.Controllers.PowerScheme.Controllers {
	public abstract class SleepController {
		
		static SleepController() {
			Power.EnableHibernate();
		}		
	}
}
