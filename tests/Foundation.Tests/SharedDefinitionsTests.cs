using EvbeVel;
using Xunit;

public class SharedDefinitionsTests
{
    [Fact]
    public void BagsFindTheirItemsByTheNamesCallersGive()
    {
        SYNEVELGroupBag groups = new SYNEVELGroupBag();
        SYNEVELGroup group = new SYNEVELGroup(7);
        group.m_synevelGroupData.BrowserGroup = "web-3";
        groups.CCMAdd(group);
        SYNEVELGroupData found = null;
        Assert.Equal(0, groups.CCMGetBrowserGroupData("web-3", ref found));
        Assert.Same(group.m_synevelGroupData, found);
        Assert.Equal(-80, groups.CCMGetBrowserGroupData("web-4", ref found));

        SYNEVELApplicationInfoBag apps = new SYNEVELApplicationInfoBag();
        apps.CCMAdd("notepad");
        apps.CCMAdd("notepad");
        Assert.Single(apps.m_list);
        Assert.NotNull(apps.CCMGetItemByAppName("notepad"));
        apps.CCMRemove("notepad");
        Assert.Empty(apps.m_list);
    }

    [Fact]
    public void ABagMadeFromAnotherHoldsItsItemsAndAMissedRemovalSaysSo()
    {
        SYNEVELAddressBag bag = new SYNEVELAddressBag();
        bag.CCMAdd("classroom", 3);
        bag.CCMAddGroup("tutors");
        SYNEVELAddressBag copy = new SYNEVELAddressBag(bag);
        string clients = "", groups = "";
        copy.CCMToString(ref clients);
        copy.CCMToStringGrp(ref groups);
        Assert.Equal("3:classroom", clients);
        Assert.Equal("tutors", groups);
        Assert.Equal(0, copy.CCMRemove("classroom", 3));
        Assert.Equal(-80, copy.CCMRemove("classroom", 3));
        Assert.Single(bag.m_list);

        SYNEVELPropertyBag properties = new SYNEVELPropertyBag();
        properties.CCMAdd("Language", new SYNEVELPropertyValue(etPropValueType.ptString, "en"));
        SYNEVELPropertyBag propertiesCopy = new SYNEVELPropertyBag(properties);
        Assert.Equal(-80, propertiesCopy.CCMRemove(new SYNEVELProperty("Volume", null)));
        Assert.Equal(0, propertiesCopy.CCMRemove(new SYNEVELProperty("Language", null)));
        Assert.Single(properties);
    }

    [Fact]
    public void PropertyValuesConvertAsTheirNamesSay()
    {
        Assert.Equal(5000000000L, new SYNEVELPropertyValue(etPropValueType.ptNumber, 5000000000L).op_long());
        Assert.Equal(320, new SYNEVELPropertyValue(etPropValueType.ptNumber, 320).op_int());
        Assert.True(new SYNEVELPropertyValue(etPropValueType.ptBoolean, "True").op_bool());
        Assert.True(new SYNEVELPropertyValue(etPropValueType.ptBoolean, 1).op_bool());
        Assert.False(new SYNEVELPropertyValue(etPropValueType.ptBoolean, 0).op_bool());
    }
}
