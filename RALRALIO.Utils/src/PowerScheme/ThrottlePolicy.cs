/*
 * Byte-sized throttle policies, numbered 0 to 3 in declaration order.
 */
namespace RALRALIO.Utils.PowerScheme {
    public enum ThrottlePolicy : byte {
        THROTTLE_POLICY_NONE = 0x00,
        THROTTLE_POLICY_CONSTANT,
        THROTTLE_POLICY_DEGRADE,
        THROTTLE_POLICY_ADAPTIVE
    }

}
