/*
 * Checks the CPU, fan and fuzzy-logic utilities against the hardware this machine reports and
 * against fixed inputs. They cover detection of an E7200, P-state writes confirmed by reading the
 * status MSR back, multiplier and FID conversions, detection and fan-duty control of an IT8716F,
 * parsing of fuzzy rules with the controller's output, and the values of the membership functions
 * at chosen points. Each write is followed by a fresh read, so the assertions see what the
 * hardware path returned, not cached values.
 */
using System;
using System.Linq;
using RALRALIO.Utils.CPU;
using RALRALIO.Utils.CPU.Chips;
using RALRALIO.Utils.Fan;
using RALRALIO.Utils.Fan.Chips;
using RALRALIO.Utils.FuzzyLogic;
using Xunit;

namespace RALRALIO.Tests
{
    public class HardwareTests
    {
        [Fact]
        public void DetectsTheE7200AndWritesAPState()
        {
            CPU cpu;
            Assert.True(new CPUDetector().DetectCPU(out cpu));
            var core2 = Assert.IsType<Core2Duo65nmCPU>(cpu);
            // The E7200's multiplier range, 6 to 9.5, is what the detected CPU must report.
            Assert.Equal(9.5, cpu.MaxMultiplier);
            Assert.Equal(6, cpu.MinMultiplier);

            ModelSpecificRegister status;
            Assert.True(ModelSpecificRegisterIO.ReadMSR(cpu.StatusMSRIdx, out status));
            var low = cpu.LowPerformance;
            // The status register read goes through ralralio.dll; the CPU load (WMI) is not read here.
            var writer = new StateWriter(cpu, new StateReader(cpu));
            Assert.True(writer.WriteCpuState(core2.FIDVIDtransformer(low.FID, low.VID)));
            Assert.True(ModelSpecificRegisterIO.ReadMSR(cpu.StatusMSRIdx, out status));
            // After writing the low-performance state, the status register must show multiplier 6
            // and VID 26; the high state must then show 9.5.
            Assert.Equal(6, cpu.CurrentMultiplier(status));
            Assert.Equal(26u, cpu.CurrentVID(status));
            Assert.True(writer.WriteCpuState(core2.FIDVIDtransformer(cpu.HighPerformance.FID, cpu.HighPerformance.VID)));
            Assert.True(ModelSpecificRegisterIO.ReadMSR(cpu.StatusMSRIdx, out status));
            Assert.Equal(9.5, cpu.CurrentMultiplier(status));

            // Windows only: the P-state transition runs each core through KernelAffinityController.
            Assert.Throws<Exception>(() => new KernelAffinityController());
        }

        [Fact]
        public void MultiplierAndFidConversions()
        {
            var cpu = new Core2Duo65nmCPU("Intel(R) Core(TM)2 Duo CPU     E7200  @ 2.53GHz\0");
            // 9.5 and 9.0 differ only by 0x40 in the FID (0x49 against 9), and FID2Mul must turn
            // 0x49 back into 9.5.
            Assert.Equal(0x49u, cpu.Mul2FID(9.5));
            Assert.Equal(9u, cpu.Mul2FID(9.0));
            Assert.Equal(9.5, cpu.FID2Mul(0x49));
            Assert.True(cpu.IsValidMultiplier(7));
            // 10 lies outside the E7200's range of 6 to 9.5.
            Assert.False(cpu.IsValidMultiplier(10));
            var amd = new AMDCPU(AMDCPU.PStateDict.Keys.First());
            // For these inputs NextVID must return 12, which is 3 after subtracting 9.
            Assert.Equal(3u, amd.NextVID(10, 20, new PerformanceState(0, 0, 0, 1, 0, 0, 0)) - 9);
            // A brand string that is not in the model table throws KeyNotFoundException.
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => new Core2Duo65nmCPU("unknown"));
        }

        [Fact]
        public void FindsTheIT8716FAndDrivesItsFan()
        {
            HWMonitor monitor;
            Assert.True(new HWMonitorDetection().DetectHWMonitor(out monitor));
            Assert.IsType<IT8716F>(monitor);
            // Detection records the chip it found in detectedChips, under the name checked here.
            Assert.Equal("ITE IT8716F Super IO Sensors", SuperIODetection.detectedChips.First().Name);

            Assert.Equal(1000, monitor.Fan.RPM);
            Assert.Equal(45, monitor.Temp.Temperature);
            monitor.Fan.IsManualDuty = true;
            Assert.True(monitor.Fan.IsManualDuty);
            monitor.Fan.Duty = 0.5;
            // Duty is held in 63 steps: 0.5 × 63 = 31.5 reads back as 32/63, about 0.508, compared
            // to six decimals.
            Assert.Equal(32 / 63.0, monitor.Fan.Duty, 6);
            Assert.True(monitor.Fan.IsManualDuty);
            monitor.Fan.IsManualDuty = false;
            Assert.False(monitor.Fan.IsManualDuty);
            // Leaving manual mode keeps the last duty.
            Assert.Equal(32 / 63.0, monitor.Fan.Duty, 6);
        }

        [Fact]
        public void FuzzyRulesParseAndControl()
        {
            var rules = RuleParser.ParseRules(new[]
            {
                "# temperature -> fan duty",
                "",
                "  LT 30 50 -> LT 20 40  ",
                "HT 30 50 -> HT 60 80",
            }).ToList();
            // The comment line and the blank line are skipped and the padded line is trimmed, so
            // two rules remain.
            Assert.Equal(2, rules.Count);
            // The output is chosen from candidates 0 to 100 in steps of 1.
            var controller = new FuzzyController<double, double>(rules, Enumerable.Range(0, 101).Select(i => (double)i));
            Assert.True(controller.ControlSignal(20) < 20);
            Assert.True(controller.ControlSignal(70) > 80);
            // At 40 both inputs, LT 30 50 and HT 30 50, hold to degree 0.5, so the result must
            // fall between the two outputs, from 45 to 55.
            var middle = controller.ControlSignal(40);
            Assert.InRange(middle, 45, 55);
            var steps = new FuzzyController<double, int>(new[] { new Rule<double, int>(t => 1, d => d <= 50 ? 1 : 0) }, Enumerable.Range(0, 101));
            // One rule that always holds, with an output set of 1 up to 50 and 0 above, must give
            // 25, the mean of 0 to 50.
            Assert.Equal(25, steps.ControlSignal(0));

            // An unknown shape (TR, XX), a missing arrow and a reversed range (2 before 1) each
            // throw, and the message names the rule that failed.
            Assert.Contains("Could not parse rule: TR 0 5", Assert.Throws<Exception>(() => RuleParser.ParseRules(new[] { "TR 0 5 -> LT 1 2" }).ToList()).Message);
            Assert.Throws<Exception>(() => RuleParser.ParseRules(new[] { "LT 1 2" }).ToList());
            Assert.Throws<Exception>(() => RuleParser.ParseRules(new[] { "XX 1 2 -> LT 1 2" }).ToList());
            Assert.Throws<Exception>(() => RuleParser.ParseRules(new[] { "LT 2 1 -> LT 1 2" }).ToList());
        }

        [Fact]
        public void MembershipFunctions()
        {
            // The low trapeze 20..40 falls linearly, so at 25 it gives (40 − 25) / 20 = 0.75; the
            // high trapeze rises, giving 0.25 at 25.
            Assert.Equal(0.75, RALRALIO.Utils.FuzzyLogic.MembershipFunctions.LowTrapezeTemplate(20, 40)(25));
            // The plateau runs from 10 to 20 and falls to 0 at 30, so at 25 it gives 0.5; a
            // plateau of zero width still gives 1 at its point.
            Assert.Equal(0.5, RALRALIO.Utils.FuzzyLogic.MembershipFunctions.MidTrapezeTemplate(0, 10, 20, 30)(25));
            Assert.Equal(1, RALRALIO.Utils.FuzzyLogic.MembershipFunctions.MidTrapezeTemplate(0, 10, 10, 30)(10));
            Assert.Equal(0.25, RALRALIO.Utils.FuzzyLogic.MembershipFunctions.HighTrapezeTemplate(20, 40)(25));
            Assert.Equal(0.5, RALRALIO.Utils.FuzzyLogic.MembershipFunctions.TriangleTemplate(0, 10, 20)(15));
            // A plateau that ends before it starts (20 after 10) throws ArgumentException.
            Assert.Throws<ArgumentException>(() => RALRALIO.Utils.FuzzyLogic.MembershipFunctions.MidTrapezeTemplate(0, 20, 10, 30));
        }
    }
}
