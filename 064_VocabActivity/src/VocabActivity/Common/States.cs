/*
 * Builds shared key strings under the "Vocab/" prefix; static fields initialize in declaration
 * order, so root is set first.
 */
namespace VocabActivity.Common
{
    public class States
    {
        public static string root = "Vocab/";
        public static string TestInfo = root + "info";
        public static string TestResult = root + "result";
    }
}
