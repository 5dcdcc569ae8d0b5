/*
 * Describes the system clock channel as a time source with zero decimals and no settings to send,
 * so GetByteConfig returns null.
 */
using System;


namespace Consolidator.Core
{
    public class CDateTime : Configuration.SourceItem
    {
        public CDateTime(int i) : base(Source.DateTime, (byte)(i))
        {
            this.tag = "System Clock";
            this.units = new Units(Units.Type.TIME, 0);
            this.decimals = 0;
        }

        public override byte[] GetByteConfig()
        {   // nothing to configure
            return null;
        }
    }
}
