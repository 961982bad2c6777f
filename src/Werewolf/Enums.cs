namespace Werewolf
{
    /// <summary>
    /// Values leave gaps between stages. The order of the numbers gives the order of the stages,
    /// and consecutive stages need not have consecutive values.
    /// </summary>
    public enum Stage
    {
        Seedtime = 0,
        Deal = 5,
        Select = 10,
        Cupido = 15,
        Lovers = 20,

        WildChild_N1 = 30,
        Guard_N1 = 50,
        Seer_N1 = 60,
        Kill_N1 = 70,
        Witch_N1 = 80,

        PoliceJoin = 110,
        PoliceSpeak = 115,
        PoliceVote = 120,
        PoliceVoteCount = 124,

        PolicePKSpeak = 128,
        PolicePKVote = 132,
        PolicePKVoteCount = 136,

        Result_N1 = 140,
        PoliceHeres_N1 = 144,
        LastWords_N1 = 148,

        Bear = 152,
        Speak_D2 = 156,
        Vote_D2 = 160,
        VoteCount_D2 = 164,

        PKSpeak_D2 = 168,
        PKVote_D2 = 172,
        PKVoteCount_D2 = 176,

        VoteResult_D2 = 180,
        PoliceHeres_D2 = 184,
        LastWords_D2 = 188
    }

    /// <summary>
    /// Byte-sized; members without a value count up from Create at 0 to VoteResult at 22.
    /// </summary>
    public enum GameAction : byte
    {
        Create,             //create a game room, return server info
        Join,               //join a game, return player list
        Deal,               //player deal with special card
        Vote,               //player vote
        Police_Join,        //player report to police
        Police_Quit,        //player not report to police
        Police_Vote,        //police vote
        Police_Result,      //police vote result
        Police_Give,        //give police badge
        Kill,               //werewolf kill one
        KillResult,         //werewolf kill result
        EndSpeak,           //the last speaker
         
        /// <summary>
        /// Adding a member anywhere above VoteResult changes the value of every implicit member
        /// after it.
        /// </summary>
        Dead,               //server notify game result
        Save,               //witch save the killed
        Poison,             //witch poison one
        Guard,              //guard one
        See,                //see one
        Fire,               //wildChild choose one teacher
        Loves,              //cupido choose lovers
        Select,             //hunter select one player to be get out with him
        Recognize,          //hunter, thief, cupido...
        Suicide,            //player choose suicide
        VoteResult,         //player vote result

        /// <summary>
        /// The explicit 64 starts a second block, so PolicePK_Quit is 65 and PoliceVoted is 69.
        /// </summary>
        PolicePK = 64,
        PolicePK_Quit,
        PolicePKWin,
        PoliceGive,
        PoliceGived,
        PoliceVoted,

        /// <summary>
        /// The top four byte values, 252 to 255, are set apart for these events.
        /// </summary>
        Escape = 252,       
        Offline = 253,      
        Timeout = 254,
        StageChanged = 255, 
    }

    public enum Role : byte
    {
        Unknown,        //0
        Villager,       //1
        Werewolf,       //2
        Witch,          //3
        Seer,           //4
        Hunter,         //5
        Guard,          //6
        Cupido,         //7
        Idiot,          //8
        Thief,          //9
        WildChild,      //10
        /// <summary>
        /// End is 11, one past WildChild, which is the number of members before it.
        /// </summary>
        End
    }
}
