/*
 * Provides a scripting interface whose calls run no scripts. Scripter and its nested Object answer
 * every query with false, 0 or a new object, and the registration and hook methods do nothing.
 * LuaRef tracks a scripter and a reference number, and counts as attached only when both are set.
 */
using System;

public class Scripter
{
    //this class is a stub class

    public class StackSentry
    {
        public StackSentry(Scripter s)
        {
        }
    }

    public interface ScriptErrorHandler
    {
        void OnScriptError(Scripter scripter, string error);
    };

    public delegate int ScripterHook(lua_State l);

    public class Object
    {
        public Object(Scripter s)
        {
        }

        public bool isNumber()
        {
            return false;
        }

        public bool getData(int i)
        {
            return false;
        }

        public bool getData(object i)
        {
            return false;
        }

        public bool isBool()
        {
            return false;
        }

        public bool valid()
        {
            Scripter.NotImplemented();
            return false;
        }

        public int call(string s, object o)
        {
            Scripter.NotImplemented();
            return 0;
        }

        public int call(string s)
        {
            Scripter.NotImplemented();
            return 0;
        }
    }

    public ScriptErrorHandler errorHandler;

    /// <summary>
    /// Has an empty body, so each call to it below has no effect.
    /// </summary>
    public static void NotImplemented()
    {
    }

    public static Scripter getScripter(lua_State l)
    {
        NotImplemented();
        return new Scripter();
    }

    public Object getGlobals(string s)
    {
        NotImplemented();
        return new Scripter.Object(this);
    }

    public bool doFile(string filename)
    {
        // Forwards with debug off; the two-argument overload always returns false.
        return doFile(filename, false);
    }

    public bool doFile(string filename, bool debug)
    {
        NotImplemented();
        return false;
    }

    public void addGlobal(ScripterHook t, string name)
    {
    }

    public void addGlobal<T>(T t, string name)
    {
    }

    public void enableHook(int hook)
    {
    }

    public void call(string function)
    {
        NotImplemented();
    }

    public void call(string function, int i)
    {
        NotImplemented();
    }

    public Object getRegistry(int r)
    {
        NotImplemented();
        return new Scripter.Object(this);
    }
}

public class lua_State
{
    public lua_State()
    {
    }
}

public class LuaRef
{
    /// <summary>
    /// Reference 0 with no scripter, so the LuaRef is neither valid nor attached.
    /// </summary>
    public LuaRef() { reference = 0; scripter = null; }

    public LuaRef(Scripter s)
    {
        scripter = (s);
        // -1 counts as non-zero, so a LuaRef built with a non-null scripter reports attached.
        reference = -1;
    }

    public bool valid()
    {
        return scripter != null;
    }

    public bool attached()
    {
        return valid() && reference != 0;
    }

    public void attach(Scripter s, int @ref)
    {
        // Only a different scripter or reference triggers detach and replacement; passing the
        // current pair again changes nothing.
        if (scripter != s || @ref != reference)
        {
            detach();
            scripter = s;
            reference = @ref;
        }
    }

    public void detach()
    {
    }

    /// <summary>
    /// regStore and regGet return 1 and regFree returns 0 without touching the state.
    /// </summary>
    public static int regStore(lua_State l)
    {
        return 1;
    }

    public static int regGet(lua_State l)
    {
        return 1;
    }

    public static int regFree(lua_State l)
    {
        return 0;
    }

    protected static void _Free(lua_State l, int @ref)
    {
    }

    public Scripter scripter;
    public int reference;
}
