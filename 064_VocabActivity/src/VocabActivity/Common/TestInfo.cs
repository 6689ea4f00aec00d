/*
 * Holds one test's metadata and word list; equality and hashing use only Id.
 */
using System;
using System.Collections.Generic;

namespace VocabActivity.Common
{
    [Serializable]
    public class TestInfo
    {
        public int Id;
        public string Name;
        public string Instructions;
        public List<TestEntry> Words;
        public TimeSpan Time;
        public int Random;
        public TestInfo(int id)
        {
            Id = id;
            Words = new List<TestEntry>();
            Time = new TimeSpan(0);
            Random = 0;
        }
        public TestInfo(TestInfo copy)
        {
            Id = copy.Id;
            Name = copy.Name;
            Instructions = copy.Instructions;
            Random = copy.Random;
            Time = copy.Time;
            // The new list holds the same TestEntry objects, so editing an entry affects both
            // copies, while adding or removing entries affects only one.
            Words = new List<TestEntry>(copy.Words);
        }
        public override bool Equals(object obj)
        {
            // Objects are equal when their hash codes, that is their Ids, match; a null argument
            // throws NullReferenceException.
            return obj.GetHashCode() == this.GetHashCode();
        }
        public override int GetHashCode()
        {
            return Id;
        }
    }
}
