/*
 * Finds Super I/O chips by writing to an address/data port pair and matching the reported device
 * ID against static chip tables. The static constructor fills the per-family chip lists, builds
 * the family list that references them, then scans the port pairs 0x2E/0x2F and 0x4E/0x4F. For
 * each pair, ScanSuperIO tries the families in order, sending each family's entry bytes. It stops
 * at the first family that claims the chip through its own detector or reads a device ID other
 * than 0 and 0xFFFF. Matching entries then pass through ProbeSuperIO, which checks driver,
 * activation and base address before appending to the shared detectedChips list.
 */
namespace RALRALIO.Utils.Fan
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Every table and result is a static member, so the first access to any member of the class
    /// runs the static constructor and, with it, the full port scan. If that scan throws, the
    /// runtime reports a TypeInitializationException on that access and on every later access to
    /// the type. Nothing here locks the shared lists. ProbeSuperIO appends to detectedChips
    /// whenever a probe passes, including in calls made after the constructor.
    /// </summary>
    public class SuperIODetection
    {
        #region constant,readonly, statics

        /// <summary>
        /// Receives each chip for which ProbeSuperIO gets past all its checks. Entries are never
        /// removed and duplicates are not filtered, so the same chip object can appear once per
        /// successful probe, for example once per port pair if both pairs report it.
        /// </summary>
        public static List<SuperIOChip> detectedChips = new List<SuperIOChip>();
        /// <summary>
        /// One table of known chips per family, filled by the Init methods. The SuperIOFamily
        /// objects hold these same list objects as their Chips, so an entry appended here also
        /// shows up in the family.
        /// </summary>
        public static List<SuperIOChip> chipsNatsemi = new List<SuperIOChip>();
        public static List<SuperIOChip> chipsSmsc = new List<SuperIOChip>();
        /// <summary>
        /// Compared only by the SMSC family's non-standard detector, which matches them against a
        /// single byte rather than the device ID register. ScanSuperIO never matches these entries
        /// through the standard ID path.
        /// </summary>
        public static List<SuperIOChip> chipsNsSmsc = new List<SuperIOChip>();
        public static List<SuperIOChip> chipsWinbond = new List<SuperIOChip>();
        public static List<SuperIOChip> chipsIte = new List<SuperIOChip>();
        /// <summary>
        /// Stays null until InitSuperIOFamilies runs. ScanSuperIO dereferences it, which is why the
        /// static constructor builds it before scanning. Its order is the order in which families
        /// are tried on each port pair.
        /// </summary>
        public static List<SuperIOFamily> superIOFamilies;

        /// <summary>
        /// Maps each SuperIOProperty to a register number, except ActMask, which is a bit mask
        /// applied to the byte read from ActReg. All DeviceIO accesses outside the Check delegates
        /// look their register up here, so editing one value changes every probe at once. The field
        /// initializer runs before the static constructor body, so the table is ready when the scan
        /// starts.
        /// </summary>
        public static Dictionary<SuperIOProperty, byte> superIOProps = new Dictionary<SuperIOProperty, byte>()
                {
                    { SuperIOProperty.DevIDReg,  0x20 },
                    { SuperIOProperty.LogDevReg, 0x07 },
                    { SuperIOProperty.ActReg,    0x30 },
                    { SuperIOProperty.ActMask,   0x01 },
                    { SuperIOProperty.BaseReg,   0x60 }
                };

        /// <summary>
        /// Runs once per application domain, before the first use of any static member. The order
        /// is fixed: the chip lists must be filled and the family list built before ScanSuperIO
        /// walks them. Otherwise the scan would match no entries or dereference a null family list.
        /// </summary>
        static SuperIODetection()
        {
            InitChips();

            InitSuperIOFamilies();

            // The feature flags each scan returns are dropped here; what persists is what
            // ProbeSuperIO appended to detectedChips. The two pairs are scanned independently, so
            // chips found on both pairs are all recorded.
            ScanSuperIO(0x2E, 0x2F);
            // 0x4E is the only other key present in every family's Enter dictionary. Scanning any
            // address port other than 0x2E or 0x4E would throw KeyNotFoundException when
            // ScanSuperIO looks up the entry bytes.
            ScanSuperIO(0x4E, 0x4F);
        }
        #endregion

        /// <summary>
        /// identifiable chip classes
        /// </summary>
        [Flags]
        public enum SuperIOChipFeatures
        {
            /// <summary>
            /// ProbeSuperIO returns this whenever it rejects a chip, so OR-ing the results of
            /// several probes keeps only the bits of chips that passed.
            /// </summary>
            None = 0,
            In = 1 << 0,
            Fan = 1 << 1,
            Temp = 1 << 2,
            /// <summary>
            /// ProbeSuperIO sets this flag alone, before any logical device is selected, for chips
            /// whose Driver is via-smbus-only.
            /// </summary>
            SmBus = 1 << 7,
        };

        public enum SuperIOProperty
        {
            /// <summary>
            /// The numeric values serve only as dictionary keys for superIOProps; the register
            /// numbers themselves live in that table.
            /// </summary>
            DevIDReg = 0,
            LogDevReg = 1,
            ActReg = 2,
            ActMask = 3,
            BaseReg = 4
        }

        #region
        /// <summary>
        /// Detect all chips in the SMSC class that use a non standard
        /// mechanism to find out the chip type.
        /// </summary>
        private static bool NsSmscDetect(ushort addrReg, ushort dataReg, List<SuperIOChip> nsChips)
        {
            // Stays false when the byte read is 0x00 or 0xFF, which this method treats as no chip
            // present.
            var found = false;

            byte val;
            // Writes the register number to addrReg and reads the value back from dataReg directly
            // through PortIO, bypassing DeviceIO and the standard device ID register.
            PortIO.WriteByte(addrReg, 0x0D);
            PortIO.ReadByte(dataReg, out val);
            // Both 0x00 and 0xFF count as no chip, so a table entry with either value as its DevID
            // could never be matched here.
            if (val == 0x00 || val == 0xFF)
            {
                return found;
            }

            // Every entry whose DevID equals the byte is probed, not only the first; if two
            // entries shared a value, both would be passed to ProbeSuperIO.
            nsChips.ForEach(chip =>
            {
                if (chip.DevID == val)
                {
                    ProbeSuperIO(addrReg, dataReg, chip);
                    // A match makes ScanSuperIO stop trying further families even when
                    // ProbeSuperIO rejects the chip, as it does for every not-a-sensor entry in
                    // chipsNsSmsc. The feature flags ProbeSuperIO returns are not collected here.
                    found = true;
                }
            });

            return found;
        }

        /// <summary>
        /// Looks for a logical device whose base address, with the low three bits cleared, equals
        /// typicalAddr. ScanSuperIO calls it when a valid device ID matched no table entry, after
        /// the family's entry bytes have already been written. The logical device that was selected
        /// on entry is restored before the method returns.
        /// </summary>
        public static bool GuessSuperIOID(ushort addrReg, ushort dataReg, ushort typicalAddr)
        {
            byte currLogDev;

            ushort addr;

            var found = false;

            DeviceIO device = new DeviceIO(addrReg, dataReg);

            // The current selection is saved first because the loop below overwrites the logical
            // device register sixteen times.
            device.InB(superIOProps[SuperIOProperty.LogDevReg], out currLogDev);

            // Covers logical devices 0x00 to 0x0F; the byte counter stops at 0x10 and so cannot
            // wrap. The loop does not break on a hit, so every device is selected and read even
            // after found is set.
            for (byte logDev = 0; logDev < 0x10; logDev++) 
            {
                device.OutB(superIOProps[SuperIOProperty.LogDevReg], logDev);

                // InS reads a 16-bit value starting at the BaseReg register of the logical device
                // just selected.
                device.InS(superIOProps[SuperIOProperty.BaseReg], out addr);
                // Masking with 0xFFF8 ignores the low three bits, so any base inside an eight-port
                // block matches. For a typicalAddr of 0x290, a base of 0x295 gives 0x295 & 0xFFF8
                // = 0x290 and counts, while 0x298 gives 0x298 and does not.
                if ((addr & 0xFFF8) == typicalAddr)
                {
                    found = true;
                }
            }

            // Restoring the saved value after the loop leaves the chip on the logical device it
            // had before the call.
            device.OutB(superIOProps[SuperIOProperty.LogDevReg], currLogDev);

            return found;
        }

        /// <summary>
        /// Check if a chip type is detected
        /// </summary>
        public static SuperIOChipFeatures ProbeSuperIO(ushort addrReg, ushort dataReg, SuperIOChip chip)
        {
            // The chip-specific Check runs first, before any logical device is selected, which
            // lets two entries with the same DevID split a match between them. Entries without a
            // check go straight to the driver tests.
            if (chip.HasCheck && !chip.Check(addrReg, dataReg))
                return SuperIOChipFeatures.None;

            // Entries with HasDriver false stop here, before Driver is read; in the tables here,
            // those entries never set Driver.
            if (!chip.HasDriver)
                return SuperIOChipFeatures.None;

            if (chip.Driver.Equals("not-a-sensor")) /* Non-hwmon chip */
                return SuperIOChipFeatures.None;

            // Only these two driver names get special handling. Any other name, including
            // to-be-written, continues to the port checks below.
            if (chip.Driver.Equals("via-smbus-only")) /* Superio part is accessed via SMBus, not LPC */
                return SuperIOChipFeatures.SmBus;

            // Port access through the chip's registers begins here. Within this class,
            // ProbeSuperIO is reached only after ScanSuperIO has written the family's entry bytes
            // for the port pair.
            var device = new DeviceIO(addrReg, dataReg);

            /* Select logical device */
            device.OutB(superIOProps[SuperIOProperty.LogDevReg], chip.LogDev);

            // LogDev is used without checking HasLogDev. In the tables here, every entry with
            // HasLogDev false has already returned above, because its driver is not-a-sensor or
            // via-smbus-only, or it has no driver.
            ushort addr;
            device.InS(superIOProps[SuperIOProperty.BaseReg], out addr);

            byte val;
            // Only the ActMask bits of the activation register are tested. With ActMask 0x01, a
            // value of 0x01 or 0x81 passes, while 0x80 or 0x00 rejects the chip.
            device.InB(superIOProps[SuperIOProperty.ActReg], out val);
            if ((val & superIOProps[SuperIOProperty.ActMask]) == 0)
                return SuperIOChipFeatures.None;

            // A zero base address rejects the chip even when it is activated. The address is only
            // tested here, not returned or stored.
            if (addr == 0)
                return SuperIOChipFeatures.None;

            // The chip is recorded only after every check has passed, and nothing checks whether
            // it is already in the list.
            detectedChips.Add(chip);

            // Returns the table's feature flags rather than anything read from the chip;
            // ScanSuperIO ORs these together across matching entries.
            return chip.Features;
        }

        /// <summary>
        /// Returns the first valid device ID read with the given family's entry bytes, trying
        /// 0x2E/0x2F first and then 0x4E/0x4F. When the first pair fails, the second attempt
        /// overwrites devID, so on failure it holds the last value read.
        /// </summary>
        public static bool TryFindDeviceID(SuperIOFamily family, out ushort devID)
        {
            var found = TryFindDeviceID(family, out devID, 0x2E, 0x2F);

            // The second attempt runs only when the first read gave 0 or 0xFFFF.
            if (!found)
                found = TryFindDeviceID(family, out devID, 0x4E, 0x4F);

            return found;
        }

        /// <summary>
        /// Reads the device ID register of one port pair after writing the family's entry bytes. It
        /// matches no table entry, probes nothing and, unlike ScanSuperIO, writes no exit sequence
        /// after reading. addrReg must be 0x2E or 0x4E, the only keys in the Enter dictionaries, or
        /// the lookup throws KeyNotFoundException.
        /// </summary>
        public static bool TryFindDeviceID(SuperIOFamily family, out ushort devID, ushort addrReg, ushort dataReg)
        {
            var device = new DeviceIO(addrReg, dataReg);

            // The exit sequence goes out before the entry bytes, the same order ScanSuperIO uses
            // at the start of a scan.
            ExitSuperIO(addrReg, dataReg);

            family.Enter[addrReg].ForEach
            (
                pw => PortIO.WriteByte(addrReg, pw)
            );

            // Any 16-bit value other than 0 and 0xFFFF counts as found; the value is not checked
            // against the chip tables.
            device.InS(superIOProps[SuperIOProperty.DevIDReg], out devID);

            return (devID != 0 && devID != 0xFFFF);
        }
        #endregion

        #region invoked once from static constructor, private
        /// <summary>
        /// Scans one port pair and returns the OR of the feature flags of every table entry that
        /// matched and passed ProbeSuperIO. Chips claimed through the non-standard SMSC path add
        /// nothing to this result. The method is public, and calling it again repeats the port
        /// writes and can append the same chips to detectedChips a second time.
        /// </summary>
        public static SuperIOChipFeatures ScanSuperIO(ushort addrReg, ushort dataReg)
        {
            ushort devId;

            var device = new DeviceIO(addrReg, dataReg);

            var features = SuperIOChipFeatures.None;

            // The exit sequence is written here, before any family's entry bytes, and again after
            // the last family, so each scan begins and ends with it.
            ExitSuperIO(addrReg, dataReg);

            // Aggregate serves as a loop that can stop early. The accumulator cont starts true and
            // turns false once a family claims the chip; the lambda still runs for the remaining
            // families but returns false at once, with no port access. No exit sequence is written
            // between families, so each family's entry bytes follow whatever the previous family
            // wrote.
            superIOFamilies.Aggregate(true, (cont, family) =>
            {
                if (cont)
                {
                    #region find device
                    // Enter is looked up with addrReg, so only 0x2E and 0x4E are valid here. For
                    // the National Semiconductor family the list is empty, so its ID register is
                    // read without any entry bytes.
                    family.Enter[addrReg].ForEach(
                        pw => PortIO.WriteByte(addrReg, pw)
                    );

                    // A family with a non-standard detector gets to claim the chip before its
                    // device ID register is read. A true result ends the scan of this port pair
                    // without reading the standard ID.
                    if (family.HasNonStandard
                        && family.NonStandardDetect(addrReg, dataReg, family.NonStandardChips))
                        return false;

                    // The ID register is read as 16 bits; the matching below uses either all of it
                    // or only its high byte.
                    device.InS(superIOProps[SuperIOProperty.DevIDReg], out devId);

                    // 0 and 0xFFFF count as no chip, so the scan moves on to the next family. Any
                    // other value ends the family loop, whether or not an entry matches.
                    if (devId != 0 && devId != 0xFFFF) {
                        var found = 0;
                        family.Chips.ForEach(chip =>
                            {
                                // Entries without a mask compare all 16 bits, since the mask
                                // 0xFFFF keeps every bit.
                                var chipMask = chip.HasDevIDMask ? chip.DevIDMask : (ushort)0xFFFF;
                                // Entries with a DevID above 0xFF are compared against the masked
                                // 16-bit ID, and shorter ones against the high byte alone. For
                                // example, a read of 0xE512 in the National Semiconductor family
                                // has high byte 0xE5 and matches all three PC87365 entries. A read
                                // of 0xA023 in the Winbond family gives 0xA023 & 0xFFF0 = 0xA020
                                // and matches W83627DHG.
                                if ((chip.DevID > 0xFF && (ushort)(devId & chipMask) == chip.DevID)
                                    || (chip.DevID <= 0xFF && (byte)(devId >> 8) == chip.DevID))
                                {
                                    // Every matching entry is probed, not only the first. The
                                    // three PC87365 entries select logical devices 0x09, 0x0D and
                                    // 0x0E in turn; if all pass, their flags combine to Fan | In |
                                    // Temp.
                                    features |= ProbeSuperIO(addrReg, dataReg, chip);
                                    // found counts matching entries, not entries that passed
                                    // ProbeSuperIO.
                                    found++;
                                }
                            }
                        );
                        // The guess runs only when the ID was valid but no entry in the family
                        // matched it, and only for families with HasGuess set.
                        if (found == 0 && family.HasGuess)
                        {
                            GuessSuperIOID(addrReg, dataReg, family.Guess);
                        }

                        // Returning false here stops later families from being tried on this port
                        // pair, even if this family matched nothing.
                        return false;
                    }
                    #endregion
                }

                return cont;
            });

            // This closing exit sequence runs whichever family stopped the loop, and also when
            // none did.
            ExitSuperIO(addrReg, dataReg);

            return features;
        }

        /// <summary>
        /// Writes 0xAA to addrReg, then 0x02 to addrReg and 0x02 to dataReg, with the same values
        /// for both port pairs. ScanSuperIO and TryFindDeviceID call it before sending entry bytes,
        /// and ScanSuperIO calls it again at the end.
        /// </summary>
        private static void ExitSuperIO(ushort addrReg, ushort dataReg)
        {
            PortIO.WriteByte(addrReg, 0xAA);
            PortIO.WriteByte(addrReg, 0x02);
            PortIO.WriteByte(dataReg, 0x02);
        }

        /// <summary>
        /// Builds the four families from the already existing chip lists and assigns
        /// superIOFamilies last, so the field stays null until all four are built. Each Enter
        /// dictionary has keys only for 0x2E and 0x4E, which limits every scan to those two address
        /// ports.
        /// </summary>
        private static void InitSuperIOFamilies()
        {
            // There are no entry bytes for either port, so ScanSuperIO reads this family's device
            // ID without writing anything first. Because this family comes first in the list, it
            // is also the first attempt on each port pair.
            var fNatsemi = new SuperIOFamily
                {
                    Family = "National Semiconductor",
                    Enter = new Dictionary<ushort, List<byte>>
                           {
                               { 0x2E,
                                 new List<byte>
                                    {}
                               },
                               { 0x4E,
                                 new List<byte>
                                    {}
                               }
                           },
                    Chips = chipsNatsemi,
                    HasNonStandard = false,
                    HasGuess = false
                };

            // The only family with a non-standard detector: NsSmscDetect runs after the entry byte
            // and may claim the chip against chipsNsSmsc before the standard ID register is read.
            var fSmsc = new SuperIOFamily
                {
                    Family = "SMSC",
                    Enter = new Dictionary<ushort, List<byte>>
                           {
                               { 0x2E,
                                 new List<byte>
                                    { 0x55 }
                               },
                               { 0x4E,
                                 new List<byte>
                                    { 0x55 }
                               }
                           },
                    Chips = chipsSmsc,
                    HasNonStandard = true,
                    NonStandardDetect = NsSmscDetect,
                    NonStandardChips = chipsNsSmsc,
                    HasGuess = false
                };

            // The same two entry bytes are used for both ports. When a valid ID matches none of
            // chipsWinbond, GuessSuperIOID compares the logical-device base addresses against
            // Guess.
            var fWinbond = new SuperIOFamily
                {
                    Family = "VIA/Winbond/Nuvoton/Fintek",
                    Enter = new Dictionary<ushort, List<byte>>
                                              {
                                                { 0x2E,
                                                    new List<byte>
                                                        { 0x87, 0x87 }
                                                },
                                                { 0x4E,
                                                    new List<byte>
                                                        { 0x87, 0x87 }
                                                }
                                              },
                    Chips = chipsWinbond,
                    HasGuess = true,
                    Guess = 0x290,
                    HasNonStandard = false,
                };

            // The only family whose entry bytes differ by port: the last byte written depends on
            // whether addrReg is 0x2E or 0x4E, so the lookup key must be the port actually being
            // scanned.
            var fIte = new SuperIOFamily
                {
                    Family = "ITE",
                    Enter = new Dictionary<ushort, List<byte>>
                           {
                               { 0x2E,
                                 new List<byte>
                                    { 0x87, 0x01, 0x55, 0x55 }
                               },
                               { 0x4E,
                                 new List<byte>
                                    { 0x87, 0x01, 0x55, 0xAA }
                               }
                           },
                    Chips = chipsIte,
                    HasGuess = true,
                    Guess = 0x290,
                    HasNonStandard = false
                };

            
            // List order is scan order: National Semiconductor, SMSC, VIA/Winbond/Nuvoton/Fintek,
            // then ITE. Because the first valid ID ends the loop, a chip that answers an earlier
            // family's entry bytes is never matched against the tables of later families.
            superIOFamilies = new List<SuperIOFamily>{ fNatsemi, fSmsc, fWinbond, fIte };
        }

        /// <summary>
        /// Fills the five chip lists. Each Init method only appends, so calling this again would
        /// add every entry a second time.
        /// </summary>
        private static void InitChips()
        {
            InitNatsemi();

            InitSmsc();

            InitNsSmsc();

            InitWinbond();

            InitIte();
        }

        /// <summary>
        /// Entries that share a DevID sit next to each other. ScanSuperIO probes each of them, so a
        /// chip with several logical devices is described by one entry per device.
        /// </summary>
        private static void InitNatsemi()
        {
            // This entry and the next share DevID 0xF1 and are told apart only by their Check
            // delegates reading register 0x27: below 0x80 selects this one, 0x80 or above selects
            // the next. For a read of 0x7F this entry goes on to probing and the next is rejected;
            // for 0x80 the reverse happens.
            var chip = new SuperIOChip
            {
                Name = "Nat. Semi. PC8374L Super IO Sensors",
                DevID = 0xF1,
                HasDriver = true,
                Driver = "to-be-written",
                HasLogDev = true,
                LogDev = 0x08,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = true,
                Check = (addrReg, dataReg) =>
                              {
                                  // The check builds its own DeviceIO from the ports ProbeSuperIO
                                  // passes in, so it reads the same port pair that is being
                                  // probed.
                                  var device = new DeviceIO(addrReg, dataReg);
                                  byte val;
                                  device.InB(0x27, out val);

                                  return (val < 0x80);
                              },
                HasDevIDMask = false
            };

            chipsNatsemi.Add(chip); // 0xF1

            // The complementary check makes this the entry for the upper half of the register 0x27
            // range. Its not-a-sensor driver means a passing check still yields None and records
            // nothing.
            chip = new SuperIOChip
            {
                Name = "Nuvoton WPCD377I Super IO",
                DevID = 0xF1,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = true,
                Check = (addrReg, dataReg) =>
                              {
                                  var device = new DeviceIO(addrReg, dataReg);
                                  byte val;
                                  device.InB(0x27, out val);

                                  return (val >= 0x80);
                              },
                HasDevIDMask = false
            };

            chipsNatsemi.Add(chip); // 0xF1

            // HasFeatures is false and Features is not set. With a driver name and logical device,
            // this entry still reaches the port checks and is recorded in detectedChips if they
            // pass.
            chip = new SuperIOChip
            {
                Name = "Nat. Semi. PC87351 Super IO Fan Sensors",
                DevID = 0xE2,
                HasDriver = true,
                Driver = "to-be-written",
                HasLogDev = true,
                LogDev = 0x08,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsNatsemi.Add(chip); // 0xE2

            chip = new SuperIOChip
            {
                Name = "Nat. Semi. PC87360 Super IO Fan Sensors",
                DevID = 0xE1,
                HasDriver = true,
                Driver = "pc87360",
                HasLogDev = true,
                LogDev = 0x09,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Fan,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsNatsemi.Add(chip); // 0xE1

            chip = new SuperIOChip
            {
                Name = "Nat. Semi. PC87363 Super IO Fan Sensors",
                DevID = 0xE8,
                HasDriver = true,
                Driver = "pc87360",
                HasLogDev = true,
                LogDev = 0x09,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Fan,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsNatsemi.Add(chip); // 0xE8

            chip = new SuperIOChip
            {
                Name = "Nat. Semi. PC87364 Super IO Fan Sensors",
                DevID = 0xE4,
                HasDriver = true,
                Driver = "pc87360",
                HasLogDev = true,
                LogDev = 0x09,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Fan,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsNatsemi.Add(chip); // 0xE4

            chip = new SuperIOChip
            {
                Name = "Nat. Semi. PC87365 Super IO Fan Sensors",
                DevID = 0xE5,
                HasDriver = true,
                Driver = "pc87360",
                HasLogDev = true,
                LogDev = 0x09,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Fan,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsNatsemi.Add(chip); // 0xE5

            // Same DevID as the entry above but logical device 0x0D. For a read with high byte
            // 0xE5, both are probed, each selecting its own logical device.
            chip = new SuperIOChip
            {
                Name = "Nat. Semi. PC87365 Super IO Voltage Sensors",
                DevID = 0xE5,
                HasDriver = true,
                Driver = "pc87360",
                HasLogDev = true,
                LogDev = 0x0D,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsNatsemi.Add(chip); // 0xE5

            chip = new SuperIOChip
            {
                Name = "Nat. Semi. PC87365 Super IO Thermal Sensors",
                DevID = 0xE5,
                HasDriver = true,
                Driver = "pc87360",
                HasLogDev = true,
                LogDev = 0x0E,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsNatsemi.Add(chip); // 0xE5

            chip = new SuperIOChip
            {
                Name = "Nat. Semi. PC87366 Super IO Fan Sensors",
                DevID = 0xE9,
                HasDriver = true,
                Driver = "pc87360",
                HasLogDev = true,
                LogDev = 0x09,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Fan,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsNatsemi.Add(chip); // 0xE9

            chip = new SuperIOChip
            {
                Name = "Nat. Semi. PC87366 Super IO Voltage Sensors",
                DevID = 0xE9,
                HasDriver = true,
                Driver = "pc87360",
                HasLogDev = true,
                LogDev = 0x0D,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsNatsemi.Add(chip); // 0xE9

            chip = new SuperIOChip
            {
                Name = "Nat. Semi. PC87366 Super IO Thermal Sensors",
                DevID = 0xE9,
                HasDriver = true,
                Driver = "pc87360",
                HasLogDev = true,
                LogDev = 0x0E,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsNatsemi.Add(chip); // 0xE9

            chip = new SuperIOChip
            {
                Name = "Nat. Semi. PC87372 Super IO Fan Sensors",
                DevID = 0xF0,
                HasDriver = true,
                Driver = "to-be-written",
                HasLogDev = true,
                LogDev = 0x09,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Fan,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsNatsemi.Add(chip); // 0xF0

            chip = new SuperIOChip
            {
                Name = "Nat. Semi. PC87373 Super IO Fan Sensors",
                DevID = 0xF3,
                HasDriver = true,
                Driver = "to-be-written",
                HasLogDev = true,
                LogDev = 0x09,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Fan,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsNatsemi.Add(chip); // 0xF3

            chip = new SuperIOChip
            {
                Name = "Nat. Semi. PC87591 Super IO",
                DevID = 0xEC,
                HasDriver = true,
                Driver = "to-be-written",
                HasLogDev = true,
                LogDev = 0x0F,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsNatsemi.Add(chip); // 0xEC

            // From here through PC8741x, the entries use the not-a-sensor driver: a match ends the
            // family search, but ProbeSuperIO returns None and records nothing.
            chip = new SuperIOChip
            {
                Name = "Nat. Semi. PC87317 Super IO",
                DevID = 0xD0,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsNatsemi.Add(chip); // 0xD0

            chip = new SuperIOChip
            {
                Name = "Nat. Semi. PC97317 Super IO",
                DevID = 0xDF,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsNatsemi.Add(chip); // 0xDF

            chip = new SuperIOChip
            {
                Name = "Nat. Semi. PC8739x Super IO",
                DevID = 0xEA,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsNatsemi.Add(chip); // 0xEA

            chip = new SuperIOChip
            {
                Name = "Nat. Semi. PC8741x Super IO",
                DevID = 0xEE,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsNatsemi.Add(chip); // 0xEE

            // The PC87427 appears twice with DevID 0xF2, on logical devices 0x09 and 0x14; if both
            // pass, their flags combine to Fan | In | Temp.
            chip = new SuperIOChip
            {
                Name = "Nat. Semi. PC87427 Super IO Fan Sensors",
                DevID = 0xF2,
                HasDriver = true,
                Driver = "pc87427",
                HasLogDev = true,
                LogDev = 0x09,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Fan,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsNatsemi.Add(chip); // 0xF2

            chip = new SuperIOChip
            {
                Name = "Nat. Semi. PC87427 Super IO Health Sensors",
                DevID = 0xF2,
                HasDriver = true,
                Driver = "to-be-written",
                HasLogDev = true,
                LogDev = 0x14,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsNatsemi.Add(chip); // 0xF2
        }

        /// <summary>
        /// One-byte DevIDs are matched against the high byte of the 16-bit read. The two entries
        /// with larger DevIDs use a mask of 0xFF80 instead.
        /// </summary>
        private static void InitSmsc()
        {
            // Both DME1737 entries use via-smbus-only, so either one yields SmBus without a port
            // check and is never added to detectedChips.
            var chip = new SuperIOChip
            {
                Name = "SMSC DME1737 Super IO",
                DevID = 0x78,
                HasDriver = true,
                Driver = "via-smbus-only",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x78

            chip = new SuperIOChip
            {
                Name = "SMSC DME1737 Super IO",
                DevID = 0x77,
                HasDriver = true,
                Driver = "via-smbus-only",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false,
            };

            chipsSmsc.Add(chip); // 0x77

            // HasDriver is false, so ProbeSuperIO returns None at its second check. The match
            // still counts toward found and stops the family search.
            chip = new SuperIOChip
            {
                Name = "SMSC EMC2700LPC Super IO",
                DevID = 0x67,
                HasDriver = false,
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x67

            chip = new SuperIOChip
            {
                Name = "SMSC FDC37B72x Super IO",
                DevID = 0x4C,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x4C

            chip = new SuperIOChip
            {
                Name = "SMSC FDC37B78x Super IO",
                DevID = 0x44,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x44

            chip = new SuperIOChip
            {
                Name = "SMSC FDC37C672 Super IO",
                DevID = 0x40,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x40

            chip = new SuperIOChip
            {
                Name = "SMSC FDC37M707 Super IO",
                DevID = 0x42,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x42

            chip = new SuperIOChip
            {
                Name = "SMSC FDC37M81x Super IO",
                DevID = 0x4D,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x4D

            chip = new SuperIOChip
            {
                Name = "SMSC LPC47B27x Super IO Fan Sensors",
                DevID = 0x51,
                HasDriver = true,
                Driver = "smsc47m1",
                HasLogDev = true,
                LogDev = 0x0A,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Fan,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x51

            chip = new SuperIOChip
            {
                Name = "SMSC LPC47B34x Super IO",
                DevID = 0x56,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x56

            chip = new SuperIOChip
            {
                Name = "SMSC LPC47B357/M967 Super IO",
                DevID = 0x5D,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x5D

            chip = new SuperIOChip
            {
                Name = "SMSC LPC47B367-NC Super IO",
                DevID = 0x6D,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x6D

            chip = new SuperIOChip
            {
                Name = "SMSC LPC47B37x Super IO Fan Sensors",
                DevID = 0x52,
                HasDriver = true,
                Driver = "to-be-written",
                HasLogDev = true,
                LogDev = 0x0A,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Fan,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x52

            // LPC47B397-NC uses logical device 0x08 rather than the 0x0A used by most SMSC sensor
            // entries, and its flags are Fan | Temp.
            chip = new SuperIOChip
            {
                Name = "SMSC LPC47B397-NC Super IO",
                DevID = 0x6F,
                HasDriver = true,
                Driver = "smsc47b397",
                HasLogDev = true,
                LogDev = 0x08,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x6F

            chip = new SuperIOChip
            {
                Name = "SMSC LPC47M10x/112/13x Super IO Fan Sensors",
                DevID = 0x59,
                HasDriver = true,
                Driver = "smsc47m1",
                HasLogDev = true,
                LogDev = 0x0A,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Fan,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x59

            chip = new SuperIOChip
            {
                Name = "SMSC LPC47M14x Super IO Fan Sensors",
                DevID = 0x5F,
                HasDriver = true,
                Driver = "smsc47m1",
                HasLogDev = true,
                LogDev = 0x0A,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Fan,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x5F

            chip = new SuperIOChip
            {
                Name = "SMSC LPC47M15x/192/997 Super IO Fan Sensors",
                DevID = 0x60,
                HasDriver = true,
                Driver = "smsc47m1",
                HasLogDev = true,
                LogDev = 0x0A,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Fan,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x60

            chip = new SuperIOChip
            {
                Name = "SMSC LPC47M172 Super IO Fan Sensors",
                DevID = 0x14,
                HasDriver = true,
                Driver = "to-be-written",
                HasLogDev = true,
                LogDev = 0x0A,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Fan,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x14

            chip = new SuperIOChip
            {
                Name = "SMSC LPC47M182 Super IO Fan Sensors",
                DevID = 0x74,
                HasDriver = true,
                Driver = "to-be-written",
                HasLogDev = true,
                LogDev = 0x0A,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Fan,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x74

            // Compared as masked 16-bit values: a read of 0x6B85 gives 0x6B85 & 0xFF80 = 0x6B80
            // and matches this entry, while 0x6B05 gives 0x6B00 and matches the next entry
            // instead.
            chip = new SuperIOChip
            {
                Name = "SMSC LPC47M233 Super IO Sensors",
                DevID = 0x6b80,
                HasDriver = true,
                Driver = "to-be-written",
                HasLogDev = true,
                LogDev = 0x0A,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = true,
                DevIDMask = 0xFF80
            };

            chipsSmsc.Add(chip); // 0x6B80  // 0x6b80/0xff80

            chip = new SuperIOChip
            {
                Name = "SMSC LPC47M292 Super IO Fan Sensors",
                DevID = 0x6b00,
                HasDriver = true,
                Driver = "smsc47m1",
                HasLogDev = true,
                LogDev = 0x0A,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Fan,
                HasCheck = false,
                HasDevIDMask = true,
                DevIDMask = 0xFF80
            };

            chipsSmsc.Add(chip); // 0x6B00 // 0x6b00/0xff80

            // Like EMC2700LPC, this entry has no driver, so a match ends the family search while
            // ProbeSuperIO returns None.
            chip = new SuperIOChip
            {
                Name = "SMSC LPC47M584-NC Super IO",
                DevID = 0x76,
                HasDriver = false,
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x76

            chip = new SuperIOChip
            {
                Name = "SMSC LPC47N252 Super IO Fan Sensors",
                DevID = 0x0E,
                HasDriver = true,
                Driver = "to-be-written",
                HasLogDev = true,
                LogDev = 0x09,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Fan,
                HasCheck = false,
                HasDevIDMask = false
            };

            // The only SMSC entry with logical device 0x09. Its one-byte ID 0x0E matches any read
            // from 0x0E00 to 0x0EFF.
            chipsSmsc.Add(chip); // 0x0E

            chip = new SuperIOChip
            {
                Name = "SMSC LPC47S42x Super IO Fan Sensors",
                DevID = 0x57,
                HasDriver = true,
                Driver = "to-be-written",
                HasLogDev = true,
                LogDev = 0x0A,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Fan,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x57

            chip = new SuperIOChip
            {
                Name = "SMSC LPC47S45x Super IO Fan Sensors",
                DevID = 0x62,
                HasDriver = true,
                Driver = "to-be-written",
                HasLogDev = true,
                LogDev = 0x0A,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Fan,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x62

            chip = new SuperIOChip
            {
                Name = "SMSC LPC47U33x Super IO Fan Sensors",
                DevID = 0x54,
                HasDriver = true,
                Driver = "to-be-written",
                HasLogDev = true,
                LogDev = 0x0A,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Fan,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x54

            // The SCH311x and SCH5127 entries share logical device 0x0A and the full In | Fan |
            // Temp flags; each one matches on its own one-byte ID.
            chip = new SuperIOChip
            {
                Name = "SMSC SCH3112 Super IO",
                DevID = 0x7C,
                HasDriver = true,
                Driver = "dme1737",
                HasLogDev = true,
                LogDev = 0x0A,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x7C

            chip = new SuperIOChip
            {
                Name = "SMSC SCH3114 Super IO",
                DevID = 0x7D,
                HasDriver = true,
                Driver = "dme1737",
                HasLogDev = true,
                LogDev = 0x0A,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x7D

            chip = new SuperIOChip
            {
                Name = "SMSC SCH3116 Super IO",
                DevID = 0x7F,
                HasDriver = true,
                Driver = "dme1737",
                HasLogDev = true,
                LogDev = 0x0A,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x7F

            chip = new SuperIOChip
            {
                Name = "SMSC SCH4307 Super IO Fan Sensors",
                DevID = 0x90,
                HasDriver = true,
                Driver = "to-be-written",
                HasLogDev = true,
                LogDev = 0x08,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Fan,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x90

            // Another via-smbus-only entry: a match adds SmBus to the scan's result without
            // selecting a logical device.
            chip = new SuperIOChip
            {
                Name = "SMSC SCH5027D-NW Super IO",
                DevID = 0x89,
                HasDriver = true,
                Driver = "via-smbus-only",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x89

            chip = new SuperIOChip
            {
                Name = "SMSC SCH5127 Super IO",
                DevID = 0x86,
                HasDriver = true,
                Driver = "dme1737",
                HasLogDev = true,
                LogDev = 0x0A,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x86

            chip = new SuperIOChip
            {
                Name = "SMSC SCH5307-NS Super IO",
                DevID = 0x81,
                HasDriver = true,
                Driver = "smsc47b397",
                HasLogDev = true,
                LogDev = 0x08,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x81

            chip = new SuperIOChip
            {
                Name = "SMSC SCH5317 Super IO",
                DevID = 0x85,
                HasDriver = true,
                Driver = "smsc47b397",
                HasLogDev = true,
                LogDev = 0x08,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x85

            // A second SCH5317 entry under a different DevID with identical settings, so either ID
            // probes logical device 0x08 the same way.
            chip = new SuperIOChip
            {
                Name = "SMSC SCH5317 Super IO",
                DevID = 0x8C,
                HasDriver = true,
                Driver = "smsc47b397",
                HasLogDev = true,
                LogDev = 0x08,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x8C

            chip = new SuperIOChip
            {
                Name = "SMSC SCH5504-NS Super IO",
                DevID = 0x79,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x79

            chip = new SuperIOChip
            {
                Name = "SMSC SCH5514D-NS Super IO",
                DevID = 0x83,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsSmsc.Add(chip); // 0x83
        }

        /// <summary>
        /// These chips are matched only by NsSmscDetect, which compares their DevID to the single
        /// byte read from register 0x0D during the SMSC family's turn. Every entry here is
        /// not-a-sensor, so a match ends the scan of the port pair without recording anything.
        /// </summary>
        private static void InitNsSmsc()
        {
            var chip = new SuperIOChip
            {
                Name = "SMSC FDC37C665 Super IO",
                DevID = 0x65,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsNsSmsc.Add(chip); // 0x65

            chip = new SuperIOChip
            {
                Name = "SMSC FDC37C666 Super IO",
                DevID = 0x66,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsNsSmsc.Add(chip); // 0x66

            chip = new SuperIOChip
            {
                Name = "SMSC FDC37C669 Super IO",
                DevID = 0x03,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsNsSmsc.Add(chip); // 0x03

            chip = new SuperIOChip
            {
                Name = "SMSC FDC37N769 Super IO",
                DevID = 0x28,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsNsSmsc.Add(chip); // 0x28

            chip = new SuperIOChip
            {
                Name = "SMSC LPC47N227 Super IO",
                DevID = 0x5A,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsNsSmsc.Add(chip); // 0x5A
        }

        /// <summary>
        /// Holds the VIA, Winbond, Nuvoton and Fintek entries plus two ITE entries, all tried with
        /// this family's two-byte entry sequence. One-byte DevIDs are compared with the high byte;
        /// IDs above 0xFF are compared in full or under their mask.
        /// </summary>
        private static void InitWinbond()
        {
            var chip = new SuperIOChip
            {
                Name = "VIA VT1211 Super IO Sensors",
                DevID = 0x3C,
                HasDriver = true,
                Driver = "vt1211",
                HasLogDev = true,
                LogDev = 0x0B,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };
            chipsWinbond.Add(chip); // 0x3C

            chip = new SuperIOChip
            {
                Name = "VIA VT1212 Super IO Lite",
                DevID = 0x3E,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };
            chipsWinbond.Add(chip); // 0x3E

            chip = new SuperIOChip
            {
                Name = "VIA VT1212 Super IO Lite",
                DevID = 0x3F,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };
            chipsWinbond.Add(chip); // 0x3F

            // With the one-byte DevID 0x52, any read from 0x5200 to 0x52FF matches; the low byte
            // is ignored.
            chip = new SuperIOChip
            {
                Name = "Winbond W83627HF/F/HG/G Super IO Sensors",
                DevID = 0x52,
                HasDriver = true,
                Driver = "w83627hf",
                HasLogDev = true,
                LogDev = 0x0B,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };
            chipsWinbond.Add(chip); // 0x52

            chip = new SuperIOChip
            {
                Name = "Winbond W83627THF/THG Super IO Sensors",
                DevID = 0x82,
                HasDriver = true,
                Driver = "w83627hf",
                HasLogDev = true,
                LogDev = 0x0B,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };
            chipsWinbond.Add(chip); // 0x82

            chip = new SuperIOChip
            {
                Name = "Winbond W83637HF/HG Super IO Sensors",
                DevID = 0x70,
                HasDriver = true,
                Driver = "w83627hf",
                HasLogDev = true,
                LogDev = 0x0B,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };
            chipsWinbond.Add(chip); // 0x70

            chip = new SuperIOChip
            {
                Name = "Winbond W83687THF Super IO Sensors",
                DevID = 0x85,
                HasDriver = true,
                Driver = "w83627hf",
                HasLogDev = true,
                LogDev = 0x0B,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsWinbond.Add(chip); // 0x85

            chip = new SuperIOChip
            {
                Name = "Winbond W83697HF/F/HG Super IO Sensors",
                DevID = 0x60,
                HasDriver = true,
                Driver = "w83627hf",
                HasLogDev = true,
                LogDev = 0x0B,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };
            chipsWinbond.Add(chip); // 0x60

            chip = new SuperIOChip
            {
                Name = "Winbond W83697SF/UF/UG Super IO PWM",
                DevID = 0x68,
                HasDriver = true,
                Driver = "to-be-written",
                HasLogDev = true,
                LogDev = 0x0B,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsWinbond.Add(chip); // 0x68

            chip = new SuperIOChip
            {
                Name = "Winbond W83627EHF/EF/EHG/EG Super IO Sensors",
                DevID = 0x8850,
                HasDriver = true,
                Driver = "w83627ehf",
                HasLogDev = true,
                LogDev = 0x0B,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = true,
                DevIDMask = 0xFFC0
            };

            chipsWinbond.Add(chip); // 0x8850 0xffc0

            // With mask 0xFFF0, any read from 0xA020 to 0xA02F matches; for example, 0xA02C &
            // 0xFFF0 = 0xA020.
            chip = new SuperIOChip
            {
                Name = "Winbond W83627DHG Super IO Sensors",
                DevID = 0xA020,
                HasDriver = true,
                Driver = "w83627ehf",
                HasLogDev = true,
                LogDev = 0x0B,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = true,
                DevIDMask = 0xFFF0
            };

            chipsWinbond.Add(chip); // 0xA020

            chip = new SuperIOChip
            {
                Name = "Winbond W83627DHG-P Super IO Sensors",
                DevID = 0xB070,
                HasDriver = true,
                Driver = "w83627ehf",
                HasLogDev = true,
                LogDev = 0x0B,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = true,
                DevIDMask = 0xFFF0
            };

            chipsWinbond.Add(chip); // 0xB070

            chip = new SuperIOChip
            {
                Name = "Winbond W83627UHG Super IO Sensors",
                DevID = 0xA230,
                HasDriver = true,
                Driver = "to-be-written",
                HasLogDev = true,
                LogDev = 0x0B,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = true,
                DevIDMask = 0xFFF0
            };

            chipsWinbond.Add(chip); // 0xA230

            chip = new SuperIOChip
            {
                Name = "Winbond W83667HG Super IO Sensors",
                DevID = 0xA510,
                HasDriver = true,
                Driver = "w83627ehf",
                HasLogDev = true,
                LogDev = 0x0B,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = true,
                DevIDMask = 0xFFF0
            };

            chipsWinbond.Add(chip); // 0xA510

            chip = new SuperIOChip
            {
                Name = "Nuvoton W83667HG-B Super IO Sensors",
                DevID = 0xB350,
                HasDriver = true,
                Driver = "to-be-written",
                HasLogDev = true,
                LogDev = 0x0B,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = true,
                DevIDMask = 0xFFF0
            };

            chipsWinbond.Add(chip); // 0xB350

            chip = new SuperIOChip
            {
                Name = "Nuvoton W83677HG-I Super IO Sensors",
                DevID = 0xB470,
                HasDriver = true,
                Driver = "to-be-written",
                HasLogDev = true,
                LogDev = 0x0B,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = true,
                DevIDMask = 0xFFF0
            };

            chipsWinbond.Add(chip); // 0xB470

            chip = new SuperIOChip
            {
                Name = "Winbond W83L517D Super IO",
                DevID = 0x61,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsWinbond.Add(chip); // 0x61

            // There is no mask, so only an exact read of 0x0406 matches this entry.
            chip = new SuperIOChip
            {
                Name = "Fintek F71805F/FG Super IO Sensors",
                DevID = 0x0406,
                HasDriver = true,
                Driver = "f71805f",
                HasLogDev = true,
                LogDev = 0x04,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsWinbond.Add(chip); // 0x0406

            chip = new SuperIOChip
            {
                Name = "Fintek F71862FG Super IO Sensors",
                DevID = 0x0601,
                HasDriver = true,
                Driver = "f71882fg",
                HasLogDev = true,
                LogDev = 0x04,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsWinbond.Add(chip); // 0x0601

            chip = new SuperIOChip
            {
                Name = "Fintek F71869FG Super IO Sensors",
                DevID = 0x0814,
                HasDriver = true,
                Driver = "to-be-written",
                HasLogDev = true,
                LogDev = 0x04,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsWinbond.Add(chip); // 0x0814

            chip = new SuperIOChip
            {
                Name = "Fintek F71806FG/F71872FG Super IO Sensors",
                DevID = 0x0341,
                HasDriver = true,
                Driver = "f71805f",
                HasLogDev = true,
                LogDev = 0x04,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsWinbond.Add(chip); // 0x0341

            // This entry selects logical device 0x02; the other Fintek sensor entries select 0x04.
            chip = new SuperIOChip
            {
                Name = "Fintek F71858DG Super IO Sensors",
                DevID = 0x0507,
                HasDriver = true,
                Driver = "f71882fg",
                HasLogDev = true,
                LogDev = 0x02,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsWinbond.Add(chip); // 0x0507

            chip = new SuperIOChip
            {
                Name = "Fintek F71882FG/F71883FG Super IO Sensors",
                DevID = 0x0541,
                HasDriver = true,
                Driver = "f71882fg",
                HasLogDev = true,
                LogDev = 0x04,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };
            chipsWinbond.Add(chip); // 0x0541

            chip = new SuperIOChip
            {
                Name = "Fintek F71889FG Super IO Sensors",
                DevID = 0x0723,
                HasDriver = true,
                Driver = "f71882fg",
                HasLogDev = true,
                LogDev = 0x04,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsWinbond.Add(chip); // 0x0723

            chip = new SuperIOChip
            {
                Name = "Fintek F81216D Super IO",
                DevID = 0x0208,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsWinbond.Add(chip); // 0x0208

            chip = new SuperIOChip
            {
                Name = "Fintek F81218D Super IO",
                DevID = 0x0206,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsWinbond.Add(chip); // 0x0206

            // Sits with the Fintek entries and uses their logical device 0x04. Its ID 0x0581 must
            // match exactly, since no mask is set.
            chip = new SuperIOChip
            {
                Name = "Asus F8000 Super IO",
                DevID = 0x0581,
                HasDriver = true,
                Driver = "f71882fg",
                HasLogDev = true,
                LogDev = 0x04,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsWinbond.Add(chip); // 0x0581

            // The IT8708F and IT8710F are listed in the Winbond family, not in chipsIte, so they
            // match only when this family's entry bytes produce their ID; both are not-a-sensor.
            chip = new SuperIOChip
            {
                Name = "ITE IT8708F Super IO",
                DevID = 0x8708,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };
            chipsWinbond.Add(chip); // 0x8708

            chip = new SuperIOChip
            {
                Name = "ITE IT8710F Super IO",
                DevID = 0x8710,
                HasDriver = true,
                Driver = "not-a-sensor",
                HasLogDev = false,
                HasFeatures = false,
                HasCheck = false,
                HasDevIDMask = false
            };
            chipsWinbond.Add(chip); // 0x8710
        }

        /// <summary>
        /// The ITE entries use full 16-bit IDs without masks, and logical device 0x04. This family
        /// comes last, so it is tried only when no earlier family read a valid ID on the port pair.
        /// </summary>
        private static void InitIte()
        {
            // The only ITE entry with fan flags alone; its to-be-written driver name gets no
            // special handling in ProbeSuperIO.
            var chip = new SuperIOChip
            {
                Name = "ITE IT8702F Super IO Fan Sensors",
                DevID = 0x8702,
                HasDriver = true,
                Driver = "to-be-written",
                HasLogDev = true,
                LogDev = 0x04,
                HasFeatures = true,
                Features = SuperIOChipFeatures.Fan,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsIte.Add(chip); // 0x8702

            // From IT8705F on, the ITE entries carry the it87 driver name and the full In | Fan |
            // Temp flags. Each DevID matches exactly one 16-bit read.
            chip = new SuperIOChip
            {
                Name = "ITE IT8705F Super IO Sensors",
                DevID = 0x8705,
                HasDriver = true,
                Driver = "it87",
                HasLogDev = true,
                LogDev = 0x04,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };
            chipsIte.Add(chip); // 0x8705

            chip = new SuperIOChip
            {
                Name = "ITE IT8712F Super IO Sensors",
                DevID = 0x8712,
                HasDriver = true,
                Driver = "it87",
                HasLogDev = true,
                LogDev = 0x04,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsIte.Add(chip); // 0x8712

            chip = new SuperIOChip
            {
                Name = "ITE IT8716F Super IO Sensors",
                DevID = 0x8716,
                HasDriver = true,
                Driver = "it87",
                HasLogDev = true,
                LogDev = 0x04,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsIte.Add(chip); // 0x8716

            chip = new SuperIOChip
            {
                Name = "ITE IT8718F Super IO Sensors",
                DevID = 0x8718,
                HasDriver = true,
                Driver = "it87",
                HasLogDev = true,
                LogDev = 0x04,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsIte.Add(chip); // 0x8718

            chip = new SuperIOChip
            {
                Name = "ITE IT8720F Super IO Sensors",
                DevID = 0x8720,
                HasDriver = true,
                Driver = "it87",
                HasLogDev = true,
                LogDev = 0x04,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsIte.Add(chip); // 0x8720

            chip = new SuperIOChip
            {
                Name = "ITE IT8726F Super IO Sensors",
                DevID = 0x8726,
                HasDriver = true,
                Driver = "it87",
                HasLogDev = true,
                LogDev = 0x04,
                HasFeatures = true,
                Features = SuperIOChipFeatures.In | SuperIOChipFeatures.Fan | SuperIOChipFeatures.Temp,
                HasCheck = false,
                HasDevIDMask = false
            };

            chipsIte.Add(chip); // 0x8726
        }
        #endregion
    }
}
