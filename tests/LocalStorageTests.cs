/*
 * Checks that the feedback history lists only entries whose user id matches
 * DataRuntime.UserData._id, and that storage keeps just the newest 50. One foreign entry and 55
 * own ones (m0 to m54) go in, and m5 is expected first, so m0 to m4 were dropped.
 */
using System.Linq;
using Game.Client.Mono.Public;
using UnityEngine;
using Xunit;

// LocalStorage's feedback history (FeedbackDialogManager's sent and replied texts), kept through JsonHelper in PlayerPrefs.
public class LocalStorageTests
{
    [Fact]
    public void FeedbackHistoryShowsOnlyOwnAndKeepsTheLast50()
    {
        // Empties the stored history so that entries left by earlier runs do not change the
        // counts.
        PlayerPrefs.SetString("Feedback", string.Empty);
        DataRuntime.UserData._id = 20002;
        LocalStorage.AddFeedback(true, "another player's", 0, 1);
        DataRuntime.UserData._id = 10001;
        LocalStorage.AddFeedback(true, "m0", 0, 2);

        Assert.Equal(new[] { "m0" }, LocalStorage.GetHistoryFeedback().Select(f => f.Content));

        for (int i = 1; i < 55; i++)
        {
            LocalStorage.AddFeedback(true, "m" + i, 0, i + 2);
        }
        Assert.Equal(50, LocalStorage.GetHistoryFeedback(false).Count);
        Assert.Equal("m5", LocalStorage.GetHistoryFeedback().First().Content);
    }
}
