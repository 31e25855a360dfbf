/*
 * Builds a chain of cultures in which Parent points to the next fallback rather than to the
 * framework parent. For example, ("de-AT", "fr") gives the chain de-AT, then an intermediate de,
 * then fr, then the invariant culture.
 */
using System.Globalization;

namespace Mivolor.VMS
{
    /// <summary>
    /// Represents a culture with a fallback culture list if the culture fails to load
    /// </summary>
    public class FallbackCultureInfo : CultureInfo
    {
        public FallbackCultureInfo FallbackCulture { get; private set; }

        public override CultureInfo Parent
        {
            get
            {
                return (FallbackCulture == null) ? base.Parent : FallbackCulture;
            }
        }

        public FallbackCultureInfo(string name, params string[] names)
            : base(name)
        {
            if (names.Length > 0)
                FallbackCulture = new FallbackCultureInfo(this, names);
        }

        /// <summary>
        /// Called while the outer object is still being built, when its FallbackCulture is still
        /// null, so sourceCulture.Parent here is the framework parent. The remaining names are
        /// shifted down by one and passed on recursively.
        /// </summary>
        private FallbackCultureInfo(CultureInfo sourceCulture, params string[] names)
            : base(sourceCulture.Parent.Name)
        {
            string[] additionalNames = new string[names.Length - 1];
            for (int i = 1; i < names.Length; i++)
            {
                additionalNames[i - 1] = names[i];
            }

            FallbackCulture = new FallbackCultureInfo(names[0], additionalNames);
        }
    }
}
