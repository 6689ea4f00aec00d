/*
 * Groups one test run's data, pairing a classroom, item and TestInfo with per-user results and a
 * results form, and identifies sessions solely by their TestInfo; StudentResult pairs one result
 * with a user, index and code.
 */
using System.Collections.Generic;
using IXVIRO.Objects;
using VocabActivity;
using VocabActivity.Common;

namespace ActivityData
{
	class StudentResult
	{
		public TestResult	Result = null;
		public int			Index;
		public int			Code;
		public IUser		User = null;

		public StudentResult()
		{
		}
	}

	class TestSession
	{
		public IClassRoom	ClassRoom = null;
		public IItem		Item = null;
		public TestInfo		Info = null;

		public Dictionary<IUser, TestResult>	Results = null;

		public ResultsForm Form = null;
		
		public TestSession()
		{
		}

		public TestSession( int id )
		{
			Info = new TestInfo( id );
		}

		public override bool Equals( object obj )
		{
			TestSession objTest = obj as TestSession;

			// Equality ignores classroom, item and results, so sessions sharing equal Info match.
			return objTest != null && objTest.Info.Equals( Info );
		}

		public override int GetHashCode()
		{
			// Hashes Info to stay consistent with Equals; null Info gives 0.
			return Info != null ? Info.GetHashCode() : 0;
		}
	}
}
