// The program's start: the phone ran the Game subclass named in its manifest; here Main does.
internal static class Program
{
    private static void Main()
    {
        // Relative paths (XElement.Load of XboxLIVESettings.xml) name files of the app's package, as on the phone.
        System.Environment.CurrentDirectory = System.AppContext.BaseDirectory;
        // A phone always has a named culture (CGameApp.OnInit reads its language); LANG=C gives the invariant one.
        if (System.Globalization.CultureInfo.CurrentCulture.Name == "") System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US");
        if (System.Globalization.CultureInfo.CurrentUICulture.Name == "") System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
        using (var game = new PXNA.CGameApplet()) game.Run();
    }
}
