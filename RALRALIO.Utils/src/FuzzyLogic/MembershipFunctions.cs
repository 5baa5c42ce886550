/*
 * Builds fuzzy-logic membership functions as closures that map an input to a degree from 0 to 1,
 * in falling, rising, trapezoid and triangle shapes. Each factory first checks that its
 * breakpoints are in order and throws ArgumentException otherwise.
 */
using System;

namespace RALRALIO.Utils.FuzzyLogic {
    public class MembershipFunctions {
        public static Func<double, double> LowTrapezeTemplate(double p1, double p2) {
            if (p1 >= p2)
                throw new ArgumentException("LowTrapezeTemplate: p1 (" + p1 + ") must be less than p2 (" + p2 + ")");

            // With p1 = 20 and p2 = 40, an input of 30 gives 1 - 10/20 = 0.5; inputs below 20 give
            // 1, and 40 and above give 0.
            return arg => (arg < p1) ? 1 : (arg >= p2) ? 0 : 1 - (arg - p1) / (p2 - p1);
        }

        public static Func<double, double> MidTrapezeTemplate(double p1, double p2, double p3, double p4) {
            if (p1 >= p2)
                throw new ArgumentException("MidTrapezeTemplate: p1 (" + p1 + ") must be less than p2 (" + p2 + ")");
            // p2 may equal p3, leaving no flat top: the value reaches 1 at p2 and falls right
            // after.
            if (p2 > p3)
                throw new ArgumentException("MidTrapezeTemplate: p2 (" + p2 + ") must be less than or equal to p3 (" + p3 + ")");
            if (p3 >= p4)
                throw new ArgumentException("MidTrapezeTemplate: p3 (" + p3 + ") must be less than p4 (" + p4 + ")");

            return arg => (arg < p1) ? 0 : (arg < p2) ? (arg - p1) / (p2 - p1) : (arg < p3) ? 1 : (arg >= p4) ? 0 : 1 - (arg - p3) / (p4 - p3);
        }

        public static Func<double, double> HighTrapezeTemplate(double p1, double p2) {
            if (p1 >= p2)
                throw new ArgumentException("HighTrapezeTemplate: p1 (" + p1 + ") must be less than p2 (" + p2 + ")");

            var lowTrapezeTemplate = LowTrapezeTemplate(p1, p2);

            // Mirrors the falling ramp, so with 20 and 40 it gives 0 below 20, 1 from 40 on, and
            // 0.5 at 30.
            return arg => 1 - lowTrapezeTemplate(arg);
        }

        public static Func<double, double> TriangleTemplate(double left, double mid, double right) {
            if (left >= mid)
                throw new ArgumentException("MidTrapezeTemplate: left (" + left + ") must be less than mid (" + mid + ")");
            if (mid >= right)
                throw new ArgumentException("MidTrapezeTemplate: mid (" + mid + ") must be less than right (" + right + ")");

            // Only an input exactly at mid gives 1; the value rises linearly from left and falls
            // linearly to right.
            return arg => (arg < left) ? 0 : (arg < mid) ? (arg - left) / (mid - left) : (arg == mid) ? 1 : ((arg >= right) ? 0 : 1 - (arg - mid) / (right - mid));
        }
    }
}
