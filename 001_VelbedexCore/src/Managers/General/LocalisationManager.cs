using System;
using System.Resources;
using MvvmCross.Platform;


namespace Velbedex.Core.Managers.General
{
    public static class LocalisationManager
    {
        private const string STRINGS_ROOT = "Velbedex.Core.Resources.Localisation";
        private const string STRINGS_DEFAULT = "Velbedex.Core.Resources.Localisation_en";

        static ResourceManager _resman;

        public static void Init(string sLocale)
        {
            // Find a resource manager for the navite language, if that fails try a resource manager for a language of the same region, otherwise use default.

            var t = Type.GetType(STRINGS_ROOT + "_" + sLocale);

            // A two-letter locale is already a base language.
            if (t == null && sLocale.Length > 2)
            {
                // Base language from the first two characters, e.g. "fr_CA" tries Localisation_fr.
                t = Type.GetType(STRINGS_ROOT + "_" + sLocale.Substring(0, 2));
            }

            if (t == null)
            {
                t = Type.GetType(STRINGS_DEFAULT);

                if (t == null)
                {
                    // Unrecoverable error - would shoot ourselves in the foot if we proceeded
                    return;
                }
            }

            _resman = new ResourceManager(t);
        }

		public static string GetString(string stringKey)
		{
            if (_resman == null)
            {
                // Before Init, or when no resource type was found, the key stands in for the text.
                return stringKey;
            }

			// Returns null for a key with no entry.
			return _resman.GetString(stringKey);
		}
    }
}
