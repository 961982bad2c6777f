/*
 * Sends every message type that has a parameterless constructor through DataBuffer and
 * MessageFactory and back, then checks WerewolfConfig packing, EndGameMessage's winner rules and
 * Status's bit flags. Make fills a message by reflection. Write turns it into the exact bytes it
 * puts in a buffer. The round trip compares those byte arrays instead of the objects, so message
 * types need no Equals, and any field that is read or written out of order changes the bytes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Werewolf;
using Xunit;

public class ProtocolTests
{
    // Fills every public field (lists and dictionaries with one entry) so that each part of a body is written.
    static object Make(Type t, ref int seed)
    {
        // The seed rises on every call, nested ones included, so the fields of one message get
        // different values and a swapped pair of fields shows up in the bytes.
        seed++;
        // The non-ASCII character makes each string go through a multi-byte encoding.
        if (t == typeof(string)) return "s" + seed + "狼";
        if (t == typeof(bool)) return true;
        if (t == typeof(DateTime)) return new DateTime(2020, 1, 2).AddMinutes(seed);
        if (t == typeof(byte[])) return new byte[] { 1, 2, (byte)seed };
        if (t.IsEnum) return Enum.ToObject(t, 2);
        // Masking to 0x7f keeps the value inside the range of every primitive type, sbyte
        // included, so Convert.ChangeType never overflows.
        if (t.IsPrimitive) return Convert.ChangeType(seed & 0x7f, t);
        object o = Activator.CreateInstance(t);
        Type[] args = t.IsGenericType ? t.GetGenericArguments() : null;
        // A list or dictionary gets exactly one entry, built from its generic arguments, so the
        // code for its count and for each element is written.
        if (o is IList) ((IList)o).Add(Make(args[0], ref seed));
        else if (o is IDictionary) ((IDictionary)o)[Make(args[0], ref seed)] = Make(args[1], ref seed);
        else foreach (var f in t.GetFields().Where(f => !f.IsStatic && f.Name != "_header"))
            f.SetValue(o, Make(f.FieldType, ref seed));
        return o;
    }

    static byte[] Write(IMessage msg)
    {
        // 4096 bytes is the room one filled message gets. Tell is the write position, so the slice
        // holds only what was written.
        var buffer = new DataBuffer(new byte[4096]);
        msg.WriteToBuffer(buffer);
        return buffer.GetBuffer().Take(buffer.Tell()).ToArray();
    }

    [Fact]
    public void Every_message_comes_back_equal_through_the_factory_and_an_unknown_id_is_null()
    {
        foreach (Type type in typeof(IMessage).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(IMessage)) && t.GetConstructor(Type.EmptyTypes) != null))
        {
            int seed = 0;
            var msg = (IMessage)Make(type, ref seed);
            byte[] bytes = Write(msg);
            var buffer = new DataBuffer(bytes);
            // The first int of the written form is its total length, header included.
            Assert.Equal(bytes.Length, buffer.ReadInt());
            // Rewinds so that the factory reads the header itself.
            buffer.Seek(0);

            IMessage back = MessageFactory.ParseMessage(buffer);

            Assert.IsType(type, back);
            // Parsing must stop exactly at the end of the written bytes, neither short of it nor
            // past it.
            Assert.Equal(bytes.Length, buffer.Tell());
            Assert.Equal(bytes, Write(back));
        }
        // A message with no body writes only the 8-byte header, whose first int is that length, 8.
        Assert.Equal(new byte[] { 0, 0, 0, 8, 0, 0, 0, 4 }, Write(new HeartMessage()));
        // The header has a valid length but an id that no message uses: the factory returns null
        // instead of throwing.
        Assert.Null(MessageFactory.ParseMessage(new DataBuffer(new byte[] { 0, 0, 0, 8, 0, 0, 0x27, 0x0f })));
    }

    [Fact]
    public void WerewolfConfig_packs_unpacks_and_refuses_wrong_counts()
    {
        // The roles read back in reverse order of how they were given. The card count (10) is
        // higher than the user count (8).
        long packed = WerewolfConfig.GetTheConfig(3, 2, Role.Thief, Role.Seer, Role.Witch);
        var config = new WerewolfConfig(packed);

        Assert.Equal(3, config.VillagerCount);
        Assert.Equal(2, config.WerewolfCount);
        Assert.Equal(new[] { Role.Witch, Role.Seer, Role.Thief }, config.Roles);
        Assert.Equal(8, config.UserCount);
        Assert.Equal(10, config.GetAllCards().Count);
        Assert.Equal(packed, config.DBValue);
        // Assert.Throws matches the exact type, so each bad count must throw a plain Exception and
        // not a subclass.
        Assert.Throws<Exception>(() => WerewolfConfig.GetTheConfig(0, 2));
        Assert.Throws<Exception>(() => WerewolfConfig.GetTheConfig(3, 16));
        Assert.Throws<Exception>(() => new WerewolfConfig(9, 3, 2, Role.Seer));
    }

    [Fact]
    public void EndGame_tells_winners_by_camp()
    {
        var roles = new List<Role> { Role.Werewolf, Role.Villager, Role.Cupido, Role.Seer };
        var status = roles.Select(r => new Status { BeWerewolf = r == Role.Werewolf }).ToList();
        status[3].BeLover = true;
        Func<EndGameMessage, bool[]> wins = m => Enumerable.Range(0, 4).Select(i => m.isWin((byte)i)).ToArray();

        // Seats are Werewolf, Villager, Cupido and Seer, with the Seer as lover. Cupido's win
        // covers seats 2 and 3, a werewolf win covers seat 0 only, and a villager win covers every
        // seat that is not a werewolf (1, 2, 3).
        var end = new EndGameMessage(Role.Cupido, roles, true, status, 0xff);
        Assert.Equal(new[] { false, false, true, true }, wins(end));
        end._winners = Role.Werewolf;
        Assert.Equal(new[] { true, false, false, false }, wins(end));
        Assert.Equal(new[] { false, true, true, true }, wins(new EndGameMessage(Role.Villager, roles, false, status, 0xff)));
    }

    [Fact]
    public void Status_flags_set_and_clear_their_own_bits()
    {
        // Clearing Dead leaves BeLover and Voted, which together make 0x20000 | 0x40000000.
        // Setting or clearing one flag must not touch the others.
        var status = new Status { Dead = true, BeLover = true, Voted = true };
        status.Dead = false;

        Assert.Equal(0x20000 | 0x40000000, status.Value);
        // Only bit 0x100 decides BeWerewolf: it is true with that bit alone and false with every
        // other bit set.
        Assert.True(new Status(0x100).BeWerewolf);
        Assert.False(new Status(~0x100).BeWerewolf);
    }
}
