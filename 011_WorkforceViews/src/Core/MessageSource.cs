/*
 * Serves validation messages for the IErrorMessageSource contract. GetMessage reads a string by
 * key from the Workforce.Views.Properties.Resources table in this assembly. Substitute fills
 * variables into a message through MapVariableInterpolator. Before that, it copies the caller's
 * variables into a new dictionary, so the interpolator never receives the caller's own instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Workforce.Views.Core
{
    public class MessageSource : Workforce.LorlaTor.Validation.IErrorMessageSource
    {
        #region IErrorMessageSource Members

        /// <summary>
        /// Lookup up the message for the given key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetMessage(string key)
        {
            // A new ResourceManager is built on every call, and GetString yields null when the key
            // is absent.
            System.Resources.ResourceManager lResourceManager = new System.Resources.ResourceManager("Workforce.Views.Properties.Resources", GetType().Assembly);
            return lResourceManager.GetString(key);
        }

        /// <summary>
        /// Always returns a new dictionary: empty when vars is null, otherwise a copy of every pair
        /// in vars, sized with six spare slots beyond the original count.
        /// </summary>
        private Dictionary<string, object> AddDefaultVars(Dictionary<string, object> vars)
        {
            //Make sure we are setup to add our codes
            Dictionary<string, object> lVars;
            if (vars == null) 
            { 
                lVars = new Dictionary<string, object>(6); }
            else
            {
                lVars = new Dictionary<string, object>(6 + vars.Keys.Count);
                //Add the original values
                foreach (KeyValuePair<string, object> par in vars)
                {
                    lVars.Add(par.Key, par.Value);
                }
            }
            return lVars;
        }

        /// <summary>
        /// Takes the message with the specified key from the resource file and overwrites any specified "vars".
        /// </summary>
        /// <param name="str">String to substitute</param>
        /// <param name="vars">The name and string value of variables used for substitution in the message.</param>
        /// <returns></returns>
        public string Substitute(string str, Dictionary<string, object> vars)
        {
            // The string is produced by the interpolator's ToString, working on the copied
            // variables rather than on vars itself.
            return new Workforce.LorlaTor.Validation.MapVariableInterpolator(str, AddDefaultVars(vars)).ToString();
        }

        #endregion
    }
}
