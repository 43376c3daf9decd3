/*
 * Defines FileHelpers fixed-width layouts that slice lines of Galileo terminal text into fields:
 * segment headers, further leg lines, other-service lines, carbon emission lines, journey time
 * lines and flown-mile lines. Each nested class maps columns to fields by declaration order and
 * FieldFixedLength width, and fields marked FieldValueDiscarded take up their columns without
 * keeping a value. Every layout adds up to 63 columns. The custom converter turns blank hour and
 * minute columns into "00".
 */
using FileHelpers;

namespace Zenvovex.Models
{
	public class GalileoFormatSchemas
	{
        /// <summary>
        /// Returning true from CustomNullHandling makes FileHelpers pass empty text to
        /// StringToField itself instead of applying its own null handling, so blank columns reach
        /// the check below.
        /// </summary>
        public class MyEmptyFieldConverter : ConverterBase
        {
            protected override bool CustomNullHandling
            {
                get
                {
                    return true;
                }
            }

            /// <summary>
            /// Blank or whitespace-only input becomes "00"; any other text passes through
            /// untouched, e.g. " 5" stays " 5", because the fields using this converter carry no
            /// FieldTrim.
            /// </summary>
            public override object StringToField(string from)
            {
                if (string.IsNullOrWhiteSpace(from))
                {
                    return "00";
                }
                else
                {
                    return from;
                }
            }
        }

        /// <summary>
        /// AllowVariableLength lets a line shorter or longer than the 63-column layout still be
        /// parsed rather than rejected.
        /// </summary>
        [FixedLengthRecord(FixedMode.AllowVariableLength, null)]
        public class OtherServicesSection
        {
            /// <summary>
            /// Columns 1-22 are skipped, and columns 23-63 become OtherFlightServices, trimmed on
            /// both sides.
            /// </summary>
            [FieldFixedLength(22)]
            [FieldValueDiscarded()]
            public string IgnoredFieldOne;

            [FieldFixedLength(41)]
            [FieldTrim(TrimMode.Both)]
            [FieldAlign(AlignMode.Left, ' ')]
            public string OtherFlightServices;
        }

        /// <summary>
        /// Columns: 1-3 segment number, 4-7 airline, 8-12 flight number, 13-14 meal code, 15-22
        /// city pair, 23-27 equipment, 28-58 meal, 59-63 discarded.
        /// </summary>
        [FixedLengthRecord(FixedMode.AllowVariableLength, null)]
        public class SegmentHeader
        {
            /// <summary>
            /// Trimmed before the int conversion so that padded digits such as " 1 " parse;
            /// non-numeric text in these columns fails conversion.
            /// </summary>
            [FieldFixedLength(3)]
            [FieldTrim(TrimMode.Both)]
            public int SegmentNo;

            [FieldFixedLength(4)]
            [FieldTrim(TrimMode.Both)]
            [FieldAlign(AlignMode.Left, ' ')]
            public string AirlineCode;

            [FieldFixedLength(5)]
            [FieldTrim(TrimMode.Both)]
            [FieldAlign(AlignMode.Left, ' ')]
            public int FlightNumber;

            [FieldFixedLength(2)]
            [FieldTrim(TrimMode.Both)]
            [FieldAlign(AlignMode.Left, ' ')]
            public string MealCode;

            [FieldFixedLength(8)]
            [FieldTrim(TrimMode.Both)]
            [FieldAlign(AlignMode.Left, ' ')]
            public string CityPair;

            [FieldFixedLength(5)]
            [FieldTrim(TrimMode.Both)]
            [FieldAlign(AlignMode.Left, ' ')]
            public string Equipment;

            [FieldFixedLength(31)]
            [FieldTrim(TrimMode.Both)]
            [FieldAlign(AlignMode.Left, ' ')]
            public string Meal;

            [FieldFixedLength(5)]
            [FieldValueDiscarded()]
            [FieldAlign(AlignMode.Right, ' ')]
            public string IgnoredField;
        }

        /// <summary>
        /// Skips the same 14 columns that SegmentHeader spends on segment number, airline, flight
        /// and meal code, so CityPair, Equipment and Meal sit at the same columns 15-58 as in the
        /// header.
        /// </summary>
        [FixedLengthRecord(FixedMode.AllowVariableLength, null)]
        public class LegSection
        {
            [FieldFixedLength(14)]
            [FieldValueDiscarded()]
            public string IgnoredField;


            [FieldFixedLength(8)]
            [FieldTrim(TrimMode.Both)]
            [FieldAlign(AlignMode.Left, ' ')]
            public string CityPair;

            [FieldFixedLength(5)]
            [FieldTrim(TrimMode.Both)]
            [FieldAlign(AlignMode.Left, ' ')]
            public string Equipment;

            [FieldFixedLength(31)]
            [FieldTrim(TrimMode.Both)]
            [FieldAlign(AlignMode.Left, ' ')]
            public string Meal;

            [FieldFixedLength(5)]
            [FieldValueDiscarded()]
            [FieldAlign(AlignMode.Right, ' ')]
            public string IgnoredFieldDepTime;
        }
        
        /// <summary>
        /// The parameterless FixedLengthRecord uses exact-length mode, so a line must be exactly 63
        /// characters (4+4+7+7+11+4+7+11+3+5) to be accepted.
        /// </summary>
        [FixedLengthRecord()]
        public class CarbonEmissionSection
        {
            [FieldFixedLength(4)]
            [FieldValueDiscarded()]
            public string IgnoredField1;

            [FieldFixedLength(4)]
            [FieldTrim(TrimMode.Both)]
            [FieldAlign(AlignMode.Left, ' ')]
            public string Co2label;

            [FieldFixedLength(7)]
            [FieldTrim(TrimMode.Both)]
            [FieldAlign(AlignMode.Left, ' ')]
            public string CityPair;

            /// <summary>
            /// The label fields have no FieldTrim and keep any padding spaces within their 7
            /// columns.
            /// </summary>
            [FieldFixedLength(7)]
            [FieldAlign(AlignMode.Left, ' ')]
            public string EconomyLabel;

            /// <summary>
            /// Columns 23-33 are trimmed and parsed with FileHelpers' Decimal converter, whose
            /// default decimal separator is a period.
            /// </summary>
            [FieldFixedLength(11)]
            [FieldTrim(TrimMode.Both)]
            [FieldAlign(AlignMode.Right, ' ')]
            [FieldConverter(ConverterKind.Decimal)] 
            public decimal EconomyEmission;

            [FieldFixedLength(4)]
            [FieldTrim(TrimMode.Both)]
            [FieldAlign(AlignMode.Right, ' ')]
            public string UnitOfMeasure1;

            [FieldFixedLength(7)]
            [FieldAlign(AlignMode.Left, ' ')]
            public string PremiumLabel;

            [FieldFixedLength(11)]
            [FieldTrim(TrimMode.Both)]
            [FieldAlign(AlignMode.Right, ' ')]
            [FieldConverter(ConverterKind.Decimal)]
            public decimal PremiumEmission;

            /// <summary>
            /// Only 3 columns wide, one fewer than UnitOfMeasure1, which keeps the total at 63.
            /// </summary>
            [FieldFixedLength(3)]
            [FieldTrim(TrimMode.Both)]
            [FieldAlign(AlignMode.Right, ' ')]
            public string UnitOfMeasure2;

            [FieldFixedLength(5)]
            [FieldValueDiscarded()]
            public string IgnoredField2;
        }

        /// <summary>
        /// Exact-length layout of 63 columns: origin 1-4, flight type 15-18, destination 19-23, fly
        /// time hours 40-41 and minutes 43-44, ground time hours 46-47 and minutes 49-50, with the
        /// columns in between discarded.
        /// </summary>
        [FixedLengthRecord()]
        public class JourneyTimeSection
        {
            [FieldFixedLength(4)]
            [FieldTrim(TrimMode.Both)]
            [FieldAlign(AlignMode.Right, ' ')]
            public string OriginCity;

            [FieldFixedLength(5)]
            [FieldValueDiscarded()]
            public string IgnoredDeptTime;

            [FieldFixedLength(5)]
            [FieldValueDiscarded()]
            public string IgnoredDeptTerminal;

            /// <summary>
            /// Trimmed but not aligned, so the type text keeps its inner spacing only.
            /// </summary>
            [FieldFixedLength(4)]
            [FieldTrim(TrimMode.Both)]
            public string FlightType;

            [FieldFixedLength(5)]
            [FieldTrim(TrimMode.Both)]
            [FieldAlign(AlignMode.Right, ' ')]
            public string DestinationCity;

            [FieldFixedLength(5)]
            [FieldValueDiscarded()]
            public string IgnoredArrivalTime;

            [FieldFixedLength(2)]
            [FieldValueDiscarded()]
            public string IgnoredSymbol;

            [FieldFixedLength(3)]
            [FieldValueDiscarded()]
            public string IgnoredDestinationTerminal;

            [FieldFixedLength(6)]
            [FieldValueDiscarded()]
            public string IgnoreflightType2;

            /// <summary>
            /// Hours and minutes stay as two-character strings, e.g. "02" and "35"; a blank pair of
            /// columns yields "00" through MyEmptyFieldConverter.
            /// </summary>
            [FieldFixedLength(2)]
            [FieldNullValue("00")]
            [FieldConverter(typeof(MyEmptyFieldConverter))]
            public string FlyTimeHours;

            /// <summary>
            /// One column between hours and minutes is dropped whatever character it holds.
            /// </summary>
            [FieldFixedLength(1)]
            [FieldValueDiscarded()]
            public string DiscardSeparator2;

            [FieldFixedLength(2)]
            [FieldNullValue("00")]
            [FieldConverter(typeof(MyEmptyFieldConverter))]
            public string FlyTimeMinutes;

            [FieldFixedLength(1)]
            [FieldValueDiscarded()]
            public string DiscardSeparator;

            [FieldFixedLength(2)]
            [FieldNullValue("00")]
            [FieldConverter(typeof(MyEmptyFieldConverter))]
            public string GroundTimeHours;

            [FieldFixedLength(1)]
            [FieldValueDiscarded()]
            public string DiscardSeparator3;

            [FieldFixedLength(2)]
            [FieldNullValue("00")]
            [FieldConverter(typeof(MyEmptyFieldConverter))]
            public string GroundTimeMinutes;

            [FieldFixedLength(9)]
            [FieldValueDiscarded()]
            public string IgnoreEquipment;

            [FieldFixedLength(4)]
            [FieldValueDiscarded()]
            public string Ignorefield2;
        }

        /// <summary>
        /// Exact-length layout of 63 columns: city pair 1-6, a space at 7, miles 8-14, and columns
        /// 15-63 discarded.
        /// </summary>
        [FixedLengthRecord()]
        public class FlownMilesSection
        {
            [FieldFixedLength(6)]
            [FieldTrim(TrimMode.Both)]
            [FieldAlign(AlignMode.Left, ' ')]
            public string CityPair;

            [FieldFixedLength(1)]
            [FieldValueDiscarded()]
            public string IgnoredSpace;
            
            /// <summary>
            /// Right-aligned digits are trimmed and read as an int, e.g. "   1234" gives 1234.
            /// </summary>
            [FieldFixedLength(7)]
            [FieldTrim(TrimMode.Both)]
            [FieldAlign(AlignMode.Right, ' ')]
            public int FlownMiles;

            [FieldFixedLength(49)]
            [FieldValueDiscarded()]
            public string IgnoredSpace2;
        }
    }
}
