/*
 * A serializable page entry whose sprites and raw text cover one or more page numbers, printed
 * like "4-5".
 */
using UnityEngine;
using SelbeRio.Common;

namespace SelbeRio.Interface.VirtualRevista
{
	[System.Serializable]
	public class PageDefinition
	{
		public int[] pageNumbers;
		public Sprite page;
		public Sprite[] detailSprites;
		public TextAsset rawPage;
		public TextAsset[] rawDetails;

		public bool isActiveInCache;

		public override string ToString ()
		{
			return pageNumbers.ArrayToString ("-");
		}

		public static bool operator <(int pageNr, PageDefinition def)
		{
			// Returns true if pageNr is below any listed page. For {4, 6}, 5 is both < and > the
			// definition, and an empty list makes both false.
			foreach (var pNr in def.pageNumbers)
			{
				if (pageNr < pNr)
					return true;
			}

			return false;
		}

		public static bool operator >(int pageNr, PageDefinition def)
		{
			foreach (var pNr in def.pageNumbers)
			{
				if (pageNr > pNr)
					return true;
			}

			return false;
		}
	}
}
