/*
 * Computes a crisp output from fuzzy rules. Each rule's activation-limited output function is
 * combined by pointwise maximum, starting from a function that is 0 everywhere. The result is
 * turned into a single value by a weighted average over the discrete points of outputRange.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RALRALIO.Utils.FuzzyLogic
{
    public class FuzzyController<I, O>
    {
        private IEnumerable<Rule<I, O>> rules;

        private IEnumerable<O> outputRange;

        public FuzzyController(IEnumerable<Rule<I, O>> rules, IEnumerable<O> outputRange)
        {
            this.rules = rules;
            this.outputRange = outputRange;
        }

        private struct NumDenom
        {
            public Double Num {get; private set;}
            public Double Denom {get; private set;}

            public NumDenom(Double num, Double denom) : this()
            {
                Num = num;
                Denom = denom;
            }
        }

        public O ControlSignal(I input)
        {
            var outs = rules.Select(rule => rule.ActivationLimitedOutput(input));

            Func<O, double> aggregateOutput = outs.Aggregate(ZeroFunc(), (acc, func) => MaxFunc(acc, func));

            // With points 0, 50 and 100 and memberships 0.2, 0.5 and 0, Num is 25 and Denom is
            // 0.7, giving about 35.7. If every membership is 0, the ratio is NaN.
            NumDenom nd = outputRange.Aggregate(new NumDenom(0, 0), (acc, elem) => Folder(acc, aggregateOutput, elem));

            return (O) Convert.ChangeType(nd.Num / nd.Denom, typeof(O));
        }

        private Func<O, double> MaxFunc(Func<O, double> f1, Func<O, double> f2)
        {
            return (O arg) => Math.Max(f1(arg), f2(arg));
        }

        private Func<O, double> ZeroFunc()
        {
            return (O arg) => 0;
        }

        private NumDenom Folder(NumDenom nd, Func<O, double> func, O evalAt)
        {
            Double evalAtNum = Convert.ToDouble(evalAt);

            double value = func(evalAt);

            return new NumDenom(nd.Num + value * evalAtNum, nd.Denom + value);
        }
    }
}
