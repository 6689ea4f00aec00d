/*
 * Holds one student's entries for the test with the same Id; equality compares only Id.
 */
using System;
using System.Collections.Generic;

namespace VocabActivity.Common
{
    [Serializable]
    public class TestResult
    {
        public int Id;
        public string StudentName;
        public List<TestEntry> Words;
        public TestResult(int id)
        {
            // Words is not created here and stays null until assigned.
            Id = id;
        }
        public override bool Equals(object obj)
        {
            return obj.GetHashCode() == this.GetHashCode();
        }
        public override int GetHashCode()
        {
            return Id;
        }
    }
}
