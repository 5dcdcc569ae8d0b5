/*
 * Base for every item a reference can point to, carrying its source kind, ID, units, decimals and
 * tag; GetSourceID rebuilds the reference from the first two.
 */
using System;

namespace Consolidator.Core
{
	public partial class Configuration
	{
		// base class for all "sources" that can be referenced by pv, total, alarm, timer...
		abstract public class SourceItem
		{
			public Source SOURCE;
			public byte ID;
			public Units units;
			public Units per_units;
			public Int32 decimals;
			public String tag;

			// get binary form of config item
			abstract public byte[] GetByteConfig();
			static public readonly Units units_none = new Units();

			// constructs new item
			public SourceItem(Source src, byte id)
			{
				SOURCE = src;
				ID = id;
				// New items share the static units_none instance for both fields, while the copy
				// constructor gives each copy its own Units objects.
				units = per_units = units_none;
				decimals = 0;
				tag = "";
			}

			public SourceItem(SourceItem copy)
			{
				SOURCE = copy.SOURCE;
				ID = copy.ID;
				units = new Units(copy.units);
				per_units = new Units(copy.per_units);
				decimals = copy.decimals;
				tag = copy.tag;
			}

			public SourceID GetSourceID()
			{
				return new SourceID(SOURCE, ID);
			}


		}
	}
}
