using System.Drawing;
using System.Windows.Forms;

namespace BitmapsStudy {
	public enum BrandPropertyType {
		// Main Banner
		CompanyLogo,
		HeaderShort,
		HeaderLong,

		// Application Form
		AppClose,
		AppClosedown,
		AppCloseHighlight,
		AppCloseDisabled,
		AppMinimize,
		AppMinimizeDown,
		AppMinimizeHighlight,
		AppMinimizeDisabled,

		//PlayerDisplay
		BGNone,
		BGChatOnly,
		BGPlayerOnly,
		BGPlayerAndChat,

		// Command Buttons
		IntercomColor = 18,
		ModelStudentColor = 20,
		TeacherControlColor = 22,

		//Player Buttons
		PlayerButtonU = 27,
		PlayerButtonUH,
		PlayerButtonUD,
		PlayerButtonD,
		PlayerButtonDH,
		PlayerButtonDD,
		PlayerButtonG,

		//Call Buttons
		CallButtonU,
		CallButtonUH,
		CallButtonUD,
		CallButtonD,
		CallButtonDH,
		CallButtonDD,
		CallButtonG,

		//Message Buttons
		MessageButtonU,
		MessageButtonUH,
		MessageButtonUD,
		MessageButtonG,

		//Bitmap Backings
		PlayerBG,			//player bg only, portrait
		PlayerAndChatBG,	//player bg and chat bg, portrait
		PlayerDisplayDefaultBG,
		PlayerDisplayGraphBG,
		BGChat,
		BGChatPlayer,

		//Sync Buttons
		FollowLeftDisabled,
		FollowLeftNormal,
		FollowLeftHilit,
		FollowLeftActive,
		FollowCenterDisabled,
		FollowCenterNormal,
		FollowCenterHilit,
		FollowCenterActive,
		FollowRightDisabled,
		FollowRightNormal,
		FollowRightHilit,
		FollowRightActive,

		//Player Tabs
		PlayerTab1Front,
		PlayerTab1Back,
		PlayerTab2Front,
		PlayerTab2Back,

		BGSpeed = 288,
		PlayerBG_Primary = 1000,			//player bg only, portrait
		PlayerAndChatBG_Primary,

		Ivona = 289
	}

}
