using UnityEngine;


namespace IroncladWar
{
	/// This class defines a type that is used to identify different
	/// missions in the game.
	public static partial class IW_MissionTypes
	{
		/// <summary>
		/// Values are implicit and sequential, so adding, removing or reordering any member
		/// renumbers every later one and breaks saved or data-file references; append new members
		/// at the end only.
		/// </summary>
		public enum ID
		{
			// Use this to indicate that an ID was bad or not found.
			Invalid = 0,  // Starts numbering at 1.
			
			
			// Tutorials.
			FirstTutorial,
			SecondTutorial,
			ThirdTutorial,
			FourthTutorial,
			RobotButlers,
			WashingtonDC,

			// First row
			SwampVA,				// 7
			CharlestonSC,
			SavannahGA,
			TalladegaAL,
			BatonRougeLA,
			HoustonTX,
			OdessaTX,				// 13
			RoswellNM,				// 14

			// Second row
			SilverCityNM,			// 15
			WickenbergAZ,
			LasVegasNV,
			DeathValleyCA,
			SanFranciscoCA,
			PortlandOR,
			SeattleWA,				// 21

			// Unused
			Unused1,				// 22
			Unused2,
			Unused3,				// 24
			/// <summary>
			/// The replay tutorials take the next slots after the unused ones, and RobotButlers has
			/// no replay counterpart.
			/// </summary>
			NewGamePlus_FirstTutorial,			// 25
			NewGamePlus_SecondTutorial,
			NewGamePlus_ThirdTutorial,
			NewGamePlus_FourthTutorial,
			NewGamePlus_WashingtonDC,			// 29

			/// New Game Plus missions
			NewGamePlus_SwampVA,				// 30
			NewGamePlus_CharlestonSC,
			NewGamePlus_SavannahGA,
			NewGamePlus_TalladegaAL,
			NewGamePlus_BatonRougeLA,
			NewGamePlus_HoustonTX,
			NewGamePlus_OdessaTX,				// 36

			// NG+ Second row
			NewGamePlus_SilverCityNM,
			NewGamePlus_WickenbergAZ,
			NewGamePlus_LasVegasNV,
			NewGamePlus_DeathValleyCA,
			NewGamePlus_SanFranciscoCA,
			NewGamePlus_PortlandOR,
			NewGamePlus_SeattleWA,				// 43
	        
			// DLC Island 1 missions
			DLC1_Mission1,
			DLC1_Mission2,
			DLC1_Mission3,
			DLC1_Mission4,
			DLC1_Mission5,
			DLC1_Mission6,
			DLC1_Mission7,
			DLC1_FortPhantom,

			// DLC Island 2 missions
			DLC2_Mission1,
			DLC2_Mission2,
			DLC2_Mission3,
			DLC2_Mission4,
			DLC2_Mission5,
			DLC2_Mission6,
			DLC2_Mission7,
			DLC2_Mission8,
		}
	}
}
