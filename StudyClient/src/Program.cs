using System;
using System.Windows.Forms;
using EvbeVel;
using IXVIRO;
using IXVIRO.Enums;
using IXVIRO.Objects;

namespace StudyClient
{
	/// <summary>
	/// The classroom client's start: creates the state manager, connects it to the StudyServer,
	/// joins the classroom and starts the activity named on the command line.
	/// </summary>
	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			if (args.Length < 4 || (args[0] != "tutor" && args[0] != "student"))
			{
				Console.Error.WriteLine("usage: StudyClient tutor|student <server host[:port]> <user name> <classroom> [activity]");
				return 1;
			}
			bool tutor = args[0] == "tutor";

			SYNEVELUtilityInfoBag topology = new SYNEVELUtilityInfoBag();
			topology.CMMAdd(new SYNEVELUtilityInfo((int)Utility.Study));
			foreach (etUtilType utility in Multimedia.Utilities)
				topology.CMMAdd(new SYNEVELUtilityInfo((int)utility));
			StateManager ixviro = new StateManager();
			ixviro.Initialize(topology, false);
			ixviro.Interface.Events.eventDisconnected += delegate { Console.WriteLine("Disconnected from " + args[1]); };
			ixviro.Interface.Connect(tutor ? UserType.Tutor : UserType.Student, args[1], true);

			PropertyBag user = new PropertyBag();
			user.SetProperty("name", args[2]);
			user.VisibleToAll = true;
			ixviro.CommonOperations.JoinClassRoom(args[3], user);

			IClassRoom room;
			while ((room = ixviro.Interface.GetClassRoomInterface(args[3])) == null)
				System.Threading.Thread.Sleep(100);
			Multimedia.Start(ixviro, room, args[2]);
			Screens.Start(ixviro, room);
			Drawing.Start(ixviro, room);
			string[] rest = args.Length > 5 ? new string[args.Length - 5] : new string[0];
			Array.Copy(args, Math.Min(5, args.Length), rest, 0, rest.Length);
			if (args.Length < 5 || !Multimedia.StartActivity(args[4], rest, ixviro, room) && !Screens.StartActivity(args[4], rest, ixviro, room) && !Player.StartActivity(args[4], rest, ixviro, room)
				&& !Drawing.StartActivity(args[4], rest, ixviro, room))
				StartActivity(args.Length > 4 ? args[4] : null, ixviro, tutor, args[3]);

			Application.Run();
			return 0;
		}

		/// <summary>Starts an activity by its command-line word; each activity joins its word here.</summary>
		static void StartActivity(string a_strActivity, StateManager a_IXVIRO, bool a_bTutor, string a_strClassRoom)
		{
			switch (a_strActivity)
			{
				case null:
					break;
				case "poll":
					Activities.Poll(a_IXVIRO, a_bTutor, a_strClassRoom);
					break;
				case "roundtable":
					Activities.RoundTable(a_IXVIRO, a_bTutor, a_strClassRoom);
					break;
				case "vocab":
					Activities.Vocab(a_IXVIRO, a_bTutor, a_strClassRoom);
					break;
				default:
					Console.Error.WriteLine("Unknown activity: " + a_strActivity);
					break;
			}
		}
	}
}
