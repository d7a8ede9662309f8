using System;
using System.Runtime.InteropServices;


namespace DYMOScale
{
    /// <summary>
    /// This is just a wrapper of <see cref="SCALE_STATUS_REPORT"/> structure
    /// </summary>
    public class ScaleResult
    {
        private readonly MeasureStatus _status;
        private readonly MeasureUnit _units;
        private readonly double _weight;
        private readonly double _scaling;
        private readonly bool _showDecimals;
        private readonly bool _showUnits;



        public bool ShowDecimals => _showDecimals;
        public MeasureUnit Units => _units;
        public MeasureStatus Status => _status;
        public double Weight => _weight;

        /// <summary>
        /// This is 10 raised to a power.
        /// <para>Full formula is weight = value * (10 ^ scaling)</para>
        /// </summary>
        public double Scaling => _scaling;



        /// <summary>
        /// Indicates whether the value is a valid data.
        /// <para>Only valid data contains real informations.</para>
        /// </summary>
        public bool IsValidData
        {
            get
            {  // inside the range of valid status
                // Valid means status strictly between Error and Overweight and unit from Milligram
                // to Pound, relying on the enum order of MeasureStatus and MeasureUnit.
                return _status > MeasureStatus.Error && _status < MeasureStatus.Overweight &&
                        // inside the range of valid units
                       _units >= MeasureUnit.Milligram && _units <= MeasureUnit.Pound;
            }
        }

        /// <summary>
        /// Indicates whether the weight is valid or not
        /// </summary>
        public bool HasValue => _status > MeasureStatus.ZeroStable && _status <= MeasureStatus.Negative;

        /// <summary>
        /// Indicates whether the weight is negative or not
        /// </summary>
        public bool IsNegative => _status == MeasureStatus.Negative;

        /// <summary>
        /// Indicates whether the weight is zero or not
        /// </summary>
        public bool IsZero => _status == MeasureStatus.ZeroStable;

        /// <summary>
        /// Indicates whether the scale is overweight or not
        /// </summary>
        public bool IsOverweight => _status == MeasureStatus.Overweight;



        #region Constructors
        /// <summary>
        /// Creates a new instance
        /// </summary>
        /// <param name="dat">Report data</param>
        /// <param name="showDecimals">Indicates whether to show small units or not (when available)</param>
        /// <param name="showUnits">Indicates whether to show units when processing this object or not</param>
        /// <exception cref="ArgumentException"></exception>
        public ScaleResult(byte[] dat, bool? showDecimals = null, bool showUnits = false)
        {
            // invalid or corrupt data
            if (dat == null || dat.Length != 6) { throw new ArgumentException("Incorrect report data"); }

            // The array is pinned so its address stays fixed while the 6 bytes are copied into the
            // struct; the handle is freed right after.
            var h = GCHandle.Alloc(dat, GCHandleType.Pinned);
            var s = Marshal.PtrToStructure<SCALE_STATUS_REPORT>(h.AddrOfPinnedObject());
            h.Free();

            _showUnits = showUnits;
            _status = s.Status;
            _units = s.Units;
            if (IsValidData)
            {
                // The report stores a power of ten, e.g. scaling -1 gives 0.1, so a raw weight of
                // 125 reads as 12.5.
                _scaling = Math.Pow(10, s.Scaling);
                _weight = s.Weight;
                _showDecimals = showDecimals ?? true;
            }
            else
            {
                // For invalid data scaling and weight are 1, so any computed weight is 1, and
                // ToString returns an error code instead.
                _scaling = 1d;
                _weight = 1d;
                _showDecimals = false;
            }
        }
        #endregion



        /// <summary>
        /// Gets the weight/error in a human readable format
        /// </summary>
        public override string ToString()
        {
            // The raw weight has no sign; a negative reading is flagged only by the Negative
            // status.
            var s = IsNegative ? -1 : 1; // apply the sign
            var w = Weight * Scaling; // weight

            if (!IsValidData)
            {
                return Status switch
                {
                    MeasureStatus.Error => "E!",
                    MeasureStatus.Overweight => "O!",
                    MeasureStatus.NeedCalibration => "C!",
                    MeasureStatus.NeedReZero => "Z!",
                    _ => "?",
                };
            }



            string unitShort = _showUnits ? UnitsStringShort(_units) : string.Empty;
            string unitKg = _showUnits ? "kg" : string.Empty;
            string unitLb = _showUnits ? "lb" : string.Empty;
            string unitOz = _showUnits ? "oz" : string.Empty;

            switch (Units)
            {
                case MeasureUnit.Gram:
                    {
                        // The check uses the scaled weight; e.g. raw 150 with scaling 10 prints
                        // 1.500 kg.
                        if (w >= 1000 && ShowDecimals) // above 1000g, convert to 3 decimal places kg
                        {
                            return $"{s * (w / 1000d):0.000}{unitKg}";
                        }
                        else { return $"{s * w}{unitShort}"; } // default
                    }
                case MeasureUnit.Kilogram: return $"{s * w:0.000}{unitShort}";
                case MeasureUnit.Ounce:
                    {
                        if (w < 16 && ShowDecimals) // below 16oz, show 2 decimal places
                        {
                            return $"{s * w:0.0#}{unitShort}";
                        }
                        else if (w < 16) // below 16oz, no decimals
                        {
                            return $"{s * w:0.}{unitShort}";
                        }
                        else if (ShowDecimals) // above 16oz, convert to lb:oz, only fraction
                        {
                            // Whole pounds carry the sign, the ounce remainder does not; e.g. 37.5
                            // oz prints 2lb:5.5oz.
                            return $"{s * Math.Floor(w / 16d)}{unitLb}:{w % 16:0.0#}{unitOz}";
                        }
                        else // integer
                        {
                            return $"{s * Math.Floor(w / 16d)}{unitLb}:{w % 16:0.}{unitOz}";
                        }
                    }
                case MeasureUnit.Pound:
                    // The fractional pound becomes ounces, e.g. 2.25 lb prints 2lb:4oz.
                    return $"{s * Math.Floor(w)}{unitLb}:{(w % 1) * 16:0.}{unitOz}";
                default: return $"{s * w}{unitShort}";
            }
        }



        /// <summary>
        /// Converts the measurement unit to short string
        /// </summary>
        /// <param name="m">Measurement unit</param>
        /// <returns>Short string</returns>
        private static string UnitsStringShort(MeasureUnit m)
        {
            // Unknown units map to "?" so display never fails.
            return m switch
            {
                MeasureUnit.Milligram => "mg",
                MeasureUnit.Gram => "g",
                MeasureUnit.Kilogram => "kg",
                MeasureUnit.Carats => "ct",
                MeasureUnit.Taels => "tl",
                MeasureUnit.Grains => "gr",
                MeasureUnit.Pennyweights => "dwt",
                MeasureUnit.MetricTon => "t",
                MeasureUnit.AvoirTon => "tn",
                MeasureUnit.TroyOunce => "ozt",
                MeasureUnit.Ounce => "oz",
                MeasureUnit.Pound => "lb",
                _ => "?",
            };
        }

        /// <summary>
        /// Converts the measurement unit to combo short string
        /// <para>Some units may have 2 display units (ie, gr/oz)</para>
        /// </summary>
        /// <param name="m">Measurement unit</param>
        /// <returns>Combo short string</returns>
        private static string UnitsStringCombo(MeasureUnit m)
        {
            // Groups units that share one display scale, e.g. grams and kilograms both show
            // "kg/g".
            return m switch
            {
                MeasureUnit.Milligram => "g/mg",
                MeasureUnit.Gram or MeasureUnit.Kilogram => "kg/g",
                MeasureUnit.Ounce or MeasureUnit.Pound => "lb/oz",
                _ => UnitsStringShort(m),
            };
        }



        /// <summary>
        /// For binding, since XAML cannot bind to ToString directly.
        /// </summary>
        public string WeightString => ToString();
        public string UnitsString => UnitsStringCombo(Units).ToUpper();
    }
}
