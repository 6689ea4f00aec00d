using Xunit;

public class RawPacketTests
{
    [Fact]
    public void TypedPropertiesRoundTripThroughBytesAndIgnorePadding()
    {
        RawPacket p = new RawPacket();
        p.Add(new RawPacket.Property(0, 42));
        p.Add(new RawPacket.Property(1, "Grüße|x"));
        p.Add(new RawPacket.Property(3, new byte[] { 9, 1, 2, 3, 9 }, 1, 3));
        p.Add(new RawPacket.Property(4, true));

        byte[] padded = new byte[65536];
        p.Data.CopyTo(padded, 0);
        RawPacket back = new RawPacket(padded);

        Assert.Equal(4, back.Count);
        Assert.Equal(42, back.GetType(0).ValueInt);
        Assert.Equal("Grüße|x", back.GetType(1).ValueString);
        Assert.Equal(new byte[] { 1, 2, 3 }, back.GetType(3).Data);
        Assert.True(back.GetType(4).Get);
        Assert.Equal(p.DataLen, back.DataLen);
    }

    [Fact]
    public void APropertySetToNullNoLongerReadsItsOldValue()
    {
        RawPacket.Property property = new RawPacket.Property(1, "old");
        Assert.Equal("old", property.ValueString);
        property.Value = null;
        Assert.Equal("", property.ValueString);
    }
}
