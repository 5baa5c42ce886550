/*
 * Builds fuzzy rules from text lines of the form input function, "->", output function, each
 * function being a name followed by numbers, such as "TR 20 40 60 -> HT 50 80". Blank lines and
 * lines starting with # are skipped after trimming.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RALRALIO.Utils.FuzzyLogic
{
    public class RuleParser
    {
        public static IEnumerable<Rule<double, double>> ParseRules(IEnumerable<String> paramsLines)
        {
            IEnumerable<string> trimmedLines = paramsLines.Select(line => (line.Trim())).Where(
                    line => !line.Equals(String.Empty) && !line.StartsWith("#"));

            // Select is lazy, so each line is parsed, and a bad line throws, only when the result
            // is enumerated.
            return trimmedLines.Select(line => (ParseRule(line)));
        }

        private static Rule<double, double> ParseRule(String ruleParams)
        {
            try
            {
                String InOutSep = "->";

                var tokens = ruleParams.Words();
                var inputToks = tokens.TakeWhile(tk => !tk.Equals(InOutSep));
                // Without a "->" token the output list is empty, so First in ParseFunc throws, and
                // the catch below turns that into a parse error.
                var outputToks = tokens.SkipWhile(tk => !tk.Equals(InOutSep)).Skip(1);

                return new Rule<double, double>(ParseFunc(inputToks), ParseFunc(outputToks));
            }
            catch (Exception)
            {
                // Every failure, including an unknown function name or a wrong parameter count,
                // ends up as this message, and the inner exception is not kept.
                throw new Exception("Could not parse rule: " + ruleParams);
            }
        }

        private static Func<double, double> ParseFunc(IEnumerable<string> tokens)
        {
            var functions = new Dictionary<string, Func<IEnumerable<double>, Func<double, double>>>()
            {
                { "LT", InitLowTrapeze },
                { "MT", InitMidTrapeze },
                { "HT", InitHighTrapeze },
                { "TR", InitTriangle }
            };

            String name = tokens.First();

            // The en-US culture makes "." the decimal separator whatever the machine's culture.
            // The query is lazy, so it is parsed again each time it is enumerated, which both
            // EnsureParams and ElementAt do.
            var parameters = tokens.Skip(1).Select(i => Double.Parse(i, new System.Globalization.CultureInfo("en-us", false)));

            return functions[name](parameters);
        }

        private static Func<double, double> InitHighTrapeze(IEnumerable<double> ps)
        {
            EnsureParams(2, "InitHighTrapeze", ps);

            return MembershipFunctions.HighTrapezeTemplate(ps.ElementAt(0), ps.ElementAt(1));
        }

        private static Func<double, double> InitMidTrapeze(IEnumerable<double> ps)
        {
            EnsureParams(4, "InitMidTrapeze", ps);

            return MembershipFunctions.MidTrapezeTemplate(ps.ElementAt(0), ps.ElementAt(1), ps.ElementAt(2), ps.ElementAt(3));
        }

        private static Func<double, double> InitTriangle(IEnumerable<double> ps)
        {
            EnsureParams(3, "InitTriangle", ps);

            return MembershipFunctions.TriangleTemplate(ps.ElementAt(0), ps.ElementAt(1), ps.ElementAt(2));
        }

        private static Func<double, double> InitLowTrapeze(IEnumerable<double> ps)
        {
            EnsureParams(2, "InitLowTrapeze", ps);

            return MembershipFunctions.LowTrapezeTemplate(ps.ElementAt(0), ps.ElementAt(1));
        }

        private static void EnsureParams(int expected, string name, IEnumerable<double> ps)
        {
            // Count forces every parameter to parse, so a non-numeric token fails here.
            int actual = ps.Count();
            if (expected != actual)
            {
                throw new ArgumentException(
                        String.Format("{0} expected {1} arguments, got {2}", name, expected, actual));
            }
        }
    }
}
