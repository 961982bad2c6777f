/*
 * Declares numbered identifiers for sounds: MusicType names background tracks and SourceType
 * numbers individual clips. SourceType runs in two blocks, 0 to 56 and 100 to 107, each framed by
 * a Begin and an End member, and the per-seat Player members form one unbroken run.
 */
using UnityEngine;

namespace Game.Client.Mono.Public
{
	public enum MusicType{
		None ,
		DarkNight
	}

	public enum SourceType
	{
		/// <summary>
		/// JuddgeAudioBegin is 0 and JuddgeAudioEnd is 56, so the members strictly between them
		/// take values 1 to 55.
		/// </summary>
		JuddgeAudioBegin = 0,

		BeginGame = 1,
		BeginNight = 2,

		OutThief = 3,
		OutCupido = 4,
		OutLover = 5,
		OutGuardian = 6,
		OutWerewolf = 7,
		OutWitch = 8,
		OutSeer = 9,
		OutWildChild = 10,

		BearRoar = 11,
		BearUnRoar = 12,

		WaitForSkill = 13,
		
		BeginPoliceElection = 14,
		BeginPoliceVote = 15,
		BeginExileVote = 16,
		
		BeginDay = 17,
		
		/// <summary>
		/// GoodMan1 is an alias with the same value, 18. Player n equals 17 + n, so Player5 is 22
		/// and Player16 is 33.
		/// </summary>
		Player1 = 18, GoodMan1 = Player1,
		Player2 = 19,
		Player3 = 20,
		Player4 = 21,
		Player5 = 22,
		Player6 = 23,
		Player7 = 24,
		Player8 = 25,
		Player9 = 26,
		Player10 = 27,
		Player11 = 28,
		Player12 = 29,
		Player13 = 30,
		Player14 = 31,
		Player15 = 32, 
		Player16 = 33,
		
		BeginDay2 = 34,
		
		LastNight = 35,
		SilentNight = 36,
		
		PlayOut = 37,
		
		Helloworld = 38, 
		
		HasLastWords = 39,
		
		EndGame = 40,
		
		WatchTime = 41,
		
		WerewolvesWatchTime = 42,
		
		Speak = 43,
		
		NonLastWords = 44,
		
		Nonuser = 45,
		
		PK = 46,

		UseSkill = 47,

		BePolice = 48,

		ChangePoliceBadge = 49,

		ScrapPoliceBadge = 50,

		FlyPoliceBadgeTo = 51,
		
		GetOut = 52,
		
		GoodManWin = 53,
		
		WerewolfWin = 54,
		
		ThirdPartyWin = 55,
		
		JuddgeAudioEnd = 56,

        /// <summary>
        /// OneShotBegin and OneShotEnd frame the values 101 to 106.
        /// </summary>
        OneShotBegin = 100,
        CountDown = 101,
        DayBegin = 102,
        Suicide = 103,
        Victory = 104,
        Failure = 105,
        HunterGun = 106,
        OneShotEnd = 107,
	}
}
