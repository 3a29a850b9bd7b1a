/*
 * Declares a text validation interface and a set of regular expression strings. The decimal
 * patterns use a comma as the separator, and most are anchored to match the whole input.
 */
namespace Watchdog.NextGenConnectedProgram.VideoClientComponent.Client.Extensions
{
    public interface ITextFormat
    {
        void Validate(string value);
    }


    static class RegExPattern
    { 
        internal const string Percentage = "^([1-9]{0,1})([0-9]{1})([0]{0,1})(\\,[0-9]{0,2})?$";
        internal const string Numeric = @"^\-?\d+(\,\d*)?$";
        internal const string UnsignedInteger = @"^\d+?$";
        internal const string NumericWithPrec2 = @"^\-?\d+(\,\d{1,2})?$";
        internal const string Pesel = @"^[0-9]{1,11}$";
        /// <summary>
        /// Unlike the others, this is an unanchored negated character class, so a match means the
        /// text contains a disallowed character.
        /// </summary>
        internal const string Letters = @"[^-a-zA-Z\d;.,':/+ ]";
        internal const string HexFormat = @"\A\b[0-9a-fA-F]+\b\Z";


    }
}
