using System.Resources;

namespace BitmapsStudy
{
	/// <summary>
	/// The brand's images by BrandPropertyType, from BrandBitmapCollection.resx; the Primary
	/// application has player backgrounds of its own.
	/// </summary>
	public class BrandBitmapCollection
	{
		private static ResourceManager m_resources = new ResourceManager(typeof(BrandBitmapCollection));
		private Study.AppType m_appType;

		public BrandBitmapCollection(Study.AppType a_appType)
		{
			m_appType = a_appType;
		}

		public object GetObject(BrandPropertyType index)
		{
			if (m_appType == Study.AppType.Primary)
			{
				if (index == BrandPropertyType.PlayerBG)
					index = BrandPropertyType.PlayerBG_Primary;
				else if (index == BrandPropertyType.PlayerAndChatBG)
					index = BrandPropertyType.PlayerAndChatBG_Primary;
			}
			return m_resources.GetObject(index.ToString());
		}
	}
}
