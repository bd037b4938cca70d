/*
 * Stub Lua binding module: its registration methods take a name, keep nothing and return new empty
 * class__ objects.
 */
namespace luabridge
{
	public class module
	{
		public module(Scripter l) {}
		
		public class__ class_<T>(string s)
		{
			return new class__();
		}

		public class__ subclass<T,U>(string s)
		{
			return new class__();
		}
		
		public void function(string s)
		{
		}
	}
}
