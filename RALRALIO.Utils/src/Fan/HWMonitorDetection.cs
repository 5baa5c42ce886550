/*
 * Maps the Super IO detection result to one of the chip classes.
 */
using System.Linq;
using RALRALIO.Utils.Fan.Chips;

namespace RALRALIO.Utils.Fan
{
    public class HWMonitorDetection
    {
        public bool DetectHWMonitor(out HWMonitor hwMon)
        {
            var chipsList = SuperIODetection.detectedChips;
            if (chipsList.Count == 0)
            {
                hwMon = null;
                return false;
            }
            // Only the first detected chip is used, and its Name must equal one of these strings
            // exactly. Any other name gives false with hwMon set to null.
            var chip = chipsList.First();
            switch(chip.Name) {
                case "Fintek F71862FG Super IO Sensors":
                    hwMon = new F71862();
                    return true;
                case "ITE IT8716F Super IO Sensors":
                    hwMon = new IT8716F();
                    return true;
                case "Winbond W83627DHG-P Super IO Sensors":
                    hwMon = new W83627DHG();
                    return true;
            }
            hwMon = null;
            return false;
        }
    }
}
