/*
 * Holds a power scheme's ID, name, description and policy as one value.
 */
namespace RALRALIO.Utils.PowerScheme {
    public struct PowerScheme {
        public PowerSchemeID ID { get; private set; }
        public string Name { get; private set; }
        public string Desc { get; private set; }
        public POWER_POLICY Policy { get; private set; }

        /// <summary>
        /// Calling this() zero-initialises the struct so its auto-properties can be assigned.
        /// </summary>
        public PowerScheme(PowerSchemeID id, string name, string desc, POWER_POLICY policy) : this() {
            ID = id;
            Name = name;
            Desc = desc;
            Policy = policy;
        }
    }
}
