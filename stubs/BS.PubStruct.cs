// Stand-in for the game's BS.PubStruct shared structures.
using System;

namespace BS.PubStruct
{
    public class CommonTipUIData
    {
        public string ContentStr;
        public string LeftBtnStr;
        public Action LeftBtnCb;
    }
}
