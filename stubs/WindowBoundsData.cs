// Stand-in for the PureSpace cooperator library's WindowBoundsData.
using System;

namespace daldenia.PureSpace.Cooperator
{
  [Serializable]
  public struct WindowBoundsData
  {
    public int X;
    public int Y;
    public int Width;
    public int Height;
  }
}
