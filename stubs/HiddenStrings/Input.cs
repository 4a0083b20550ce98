// Stand-in for the hidden-string table Input that MainForm/Wsbg/BGXX_NAME.cs reads its field labels
// from; it answers through Stubs.HiddenStrings (see README, "Stand-ins"). The id is the code of the
// one character the caller passes.
using Stubs;

public static class Input
{
    public static string 大16parse字符g(string id) { return HiddenStrings.Text(id[0]); }
}
