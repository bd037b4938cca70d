/// <summary>
/// A SmartRes with no state of its own, whose CopyFrom returns this without reading anything from
/// its argument.
/// </summary>
public class MediaRes : SmartRes
    {
        public MediaRes()
        {
            // nop
        }
        public MediaRes( string name )
            : base( name )
        {
            // nop
        }
        public MediaRes CopyFrom( MediaRes b )
        {
            return this;
        }
    }
