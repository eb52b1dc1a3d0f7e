using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// PopulateStrings must run only once per process, because each CultureString adds to TextList
    /// with Add and a repeated key throws.
    /// </summary>
    public static class CultureManager
    {
        /// <summary>
        /// Sets up all the culture text
        /// </summary>
        public static void PopulateStrings()
        {
            //make sure that you assign everything correctly!
            CultureString t = new CultureString("New Level",
                "Spanish",
                "Noveau Monde",
            "German");

            // Reusing t only rebinds the local; each construction has already stored its own entry
            // in TextList.
            t = new CultureString("Load Level",
                "Spanish",
                "French",
            "German");

            t = new CultureString("Delete Level",
                            "S",
                            "F",
                        "G");
        }

        public static string CultureString = "";


        //0: english
        //1: spanish
        //2: french
        //3: german
        public static int Locale = 0;

        //the list of locale-specific strings.
        public static Dictionary<string, CultureString> TextList = new Dictionary<string, CultureString>();

        /// <summary>
        /// Sets the current locale from the current culture and returns the current culture string.
        /// </summary>
        /// <returns></returns>
        public static string GetString(string str)
        {
            // An unrecognized language leaves Locale at its previous value, which is 0 until
            // another language is seen.
            if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "en")
                Locale = 0;
            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "es")
                Locale = 1;
            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "fr")
                Locale = 2;
            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "de")
                Locale = 3;

            // The str argument is not used; the returned value is the static CultureString field,
            // not a lookup in TextList.
            return CultureString;
        }
    }
}
