using System;

using com.prideren.omne.om;

namespace com.prideren.omne.callbacks
{
    /// <summary> Stream callback of broadcast devices: what they send in is parsed and dropped, as with BROADCAST_CALLBACK.</summary>
    public class broadcast_stream_callback : silent_stream_callback
    {
        public broadcast_stream_callback() : base() {}
    }
}
