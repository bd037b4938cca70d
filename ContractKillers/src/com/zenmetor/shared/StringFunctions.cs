namespace com.zenmetor.shared
{
    public static class StringFunctions
    {
        /// <summary>
        /// s with the char at index replaced by c; an index at the end appends c.
        /// </summary>
        public static string ChangeCharacter(string s, int index, char c)
        {
            if (index >= s.Length)
                return s + c;
            char[] chars = s.ToCharArray();
            chars[index] = c;
            return new string(chars);
        }
    }
}
