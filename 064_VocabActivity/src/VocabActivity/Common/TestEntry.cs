/*
 * Holds one vocabulary item as public fields, marked [Serializable] for the binary formatter.
 */
using System;

namespace VocabActivity.Common
{
    [Serializable]
    public class TestEntry
    {
        public int id;
        public string Vocab;
        public string[] Answers;
        public string Answer;
        public bool TeacherMarked;
    }
}
