using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using BitmapBmpLibraryControl;
using Xunit;

namespace Controls.Tests
{
	public class ImageLibraryTests
	{
		[Fact]
		public void EveryLibraryImageIsThereAndPrimaryPicksItsOwnSet()
		{
			var standard = new BitmapBmpControl();
			foreach (BitmapLibrary index in Enum.GetValues(typeof(BitmapLibrary)))
				if (index != BitmapLibrary.IvonaLogo && index != BitmapLibrary.BitmapLast)
					Assert.True(standard.GetImage(index) != null, index.ToString());
			Assert.Equal(new Size(75, 20), standard.GetImage(BitmapLibrary.Button75UE).Size);
			Assert.Null(standard.GetImage(BitmapLibrary.BitmapLast));

			var primary = new BitmapBmpControl(BitmapBmpControl.AppType.Primary);
			Image Member(BitmapBmpControl c, string name) =>
				((PictureBox)typeof(BitmapBmpControl).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c)).Image;
			Assert.Same(Member(primary, "PrimaryPlayButtonUE"), primary.GetImage(BitmapLibrary.PlayButtonUE));
			Assert.Same(Member(standard, "PlayButtonUE"), standard.GetImage(BitmapLibrary.PlayButtonUE));
		}
	}
}

namespace Controls.Tests
{
	public class BrandTests
	{
		[Fact]
		public void EveryBrandImageComesFromTheBitmapCollection()
		{
			foreach (var type in new[] { Brand.Brand.AppType.Default, Brand.Brand.AppType.Primary })
			{
				var brand = new Brand.Brand(type);
				foreach (Brand.BrandPropertyType index in Enum.GetValues(typeof(Brand.BrandPropertyType)))
					Assert.True(brand.GetObject(index) is Image, type + " " + index);
			}
			Assert.Equal(new Size(19, 16), ((Image)new Brand.Brand(Brand.Brand.AppType.Default).GetObject(Brand.BrandPropertyType.AppClose)).Size);
		}
	}
}
