/*
 * Chainable registration builder that registers nothing: each method ignores its arguments and
 * returns the same instance, so calls can be chained freely.
 */
using luabridge;

namespace luabridge
{
    public class class__
    {
        public class__ constructor<T>() { return this; }
        public class__ constructor_free<T>() { return this; }
        public class__ property_rw(string s, string o, string p) { return this; }
        public class__ property_ro(string s, string o, string p) { return this; }
        public class__ static_property_ro(string s, string o) { return this; }
        public class__ method(string s) { return this; }
        public class__ static_method(string s, string t) { return this; }
    }
}
