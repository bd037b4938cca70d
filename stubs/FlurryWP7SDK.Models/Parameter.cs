// Stands in for FlurryWP7SDK.Models.Parameter, one name/value pair of an analytics event (kept nowhere).
namespace FlurryWP7SDK.Models
{
    public class Parameter
    {
        public Parameter(string name, string value)
        {
        }
    }
}
