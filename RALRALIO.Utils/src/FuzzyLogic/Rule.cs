using System;

namespace RALRALIO.Utils.FuzzyLogic
{
    /// <summary>
    /// One fuzzy rule: the output membership function, clipped at the degree to which the input
    /// fires the input membership function.
    /// </summary>
    public class Rule<I, O>
    {
        private Func<I, double> input;
        private Func<O, double> output;

        public Rule(Func<I, double> input, Func<O, double> output)
        {
            this.input = input;
            this.output = output;
        }

        public Func<O, double> ActivationLimitedOutput(I value)
        {
            double activation = input(value);
            return o => Math.Min(activation, output(o));
        }
    }
}
