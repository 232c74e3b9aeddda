// Stand-in for the program's hidden string table. The real strings are not shown here:
// each member returns its own key, so the hidden texts show as their keys.
namespace Resources
{
    public static class EncodedStrings
    {
        public static string Text7() { return nameof(Text7); }
        public static string Text9() { return nameof(Text9); }
        public static string Text12() { return nameof(Text12); }
        public static string Text13() { return nameof(Text13); }
        public static string Text14() { return nameof(Text14); }
        public static string Text15() { return nameof(Text15); }
        public static string Text16() { return nameof(Text16); }
        public static string Text17() { return nameof(Text17); }
        public static string Text18() { return nameof(Text18); }
        public static string Text19() { return nameof(Text19); }
        public static string Text20() { return nameof(Text20); }
        public static string Text21() { return nameof(Text21); }
        public static string Text22() { return nameof(Text22); }
        public static string Text23() { return nameof(Text23); }
        public static string Text24() { return nameof(Text24); }
        public static string Text25() { return nameof(Text25); }
        public static string Text26() { return nameof(Text26); }
        public static string Text27() { return nameof(Text27); }
        public static string Text28() { return nameof(Text28); }
        public static string Text29() { return nameof(Text29); }
        public static string Text30() { return nameof(Text30); }
        public static string Text31() { return nameof(Text31); }
        public static string Text32() { return nameof(Text32); }
        public static string Text33() { return nameof(Text33); }
        public static string Text34() { return nameof(Text34); }
        public static string Text35() { return nameof(Text35); }
        public static string Text36() { return nameof(Text36); }
        public static string Text37() { return nameof(Text37); }
        public static string Text38() { return nameof(Text38); }
        public static string Text40() { return nameof(Text40); }
        public static string Text41() { return nameof(Text41); }
        public static string Text42() { return nameof(Text42); }
        public static string Text43() { return nameof(Text43); }
        public static string Text44() { return nameof(Text44); }
        public static string Text45() { return nameof(Text45); }
        public static string Text46() { return nameof(Text46); }
        public static string Text47() { return nameof(Text47); }
    }
}
