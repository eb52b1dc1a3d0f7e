/*
 * Holds one phrase in four languages and registers it in CultureManager.TextList, keyed by its
 * first string, which must be unique because Dictionary.Add throws on a duplicate key.
 */
namespace CuteThingsDyingViolently
{
    public struct CultureString
    {
        public string[] Text;

        public CultureString(string s1, string s2, string s3, string s4)
        {
            Text = new string[4] { s1, s2, s3, s4 };
            CultureManager.TextList.Add(s1, this);
        }
    }
}
