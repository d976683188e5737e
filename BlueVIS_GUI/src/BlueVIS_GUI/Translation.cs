/*
 * Maps UI strings to display text for the language currently set in the middleware Configuration.
 * When no entry exists, it returns the input string unchanged. A single lazily created instance
 * builds a language-to-table dictionary. Only an "english" table is filled, and every key in it
 * maps to itself.
 */
using System.Collections.Generic;
using BlueVIS_Middleware;

namespace BlueVIS_GUI
{
    public class Translation
    {
        /// <summary>
        /// This is static, but it is filled by the private constructor, so it stays null until
        /// getInstance first runs; translate always goes through getInstance first.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> _dictionary;
        private static Translation _translation = null;

        private Translation()
        {
            _dictionary = new Dictionary<string, Dictionary<string, string>>();
            _initEnglish();
        }

        public static Translation getInstance()
        {
            if(_translation == null)
            {
                _translation = new Translation();
            }
            return _translation;
        }

        public static string translate(string str)
        {
            return getInstance()._searchTranslation(str, Configuration.GetInstance().CurrentLanguage);
        }
        private string _searchTranslation (string str, string lang)
        {
            // An unknown language or key falls back to the input, e.g. translate("Fermenter") with
            // language "german" returns "Fermenter".
            if(_dictionary.ContainsKey(lang) && _dictionary[lang].ContainsKey(str))
            {
                return _dictionary[lang][str];
            }
            return str;
        }


        private void _initEnglish()
        {
            
            Dictionary<string, string> d = new Dictionary<string, string>();
            d.Add("ID","ID");
            d.Add("Name","Name");
            d.Add("Value","Value");
            d.Add("Unit","Unit");
            d.Add("MinValue","MinValue");
            d.Add("MaxValue","MaxValue");
            d.Add("Fermenter","Fermenter");
            d.Add("State","State");
            d.Add("Position","Position");
            d.Add("SensorType","SensorType");
            d.Add("Element","Element");
            d.Add("InChart","InChart");
            d.Add("GroupAxes","GroupAxes");

            _dictionary.Add("english", d);
        }
    }
}
