/*
 * Pairs an installation group with a location group for one tree entry.
 */
using Autodesk.Mechatronics.Core;

namespace Autodesk.Mechatronics.CommonCtrls
{
  class InsLocTreeItems
  {
    public InstallationGroup InstallationItem { get; set; }
    public LocationGroup LocationItem { get; set; }
  }
}
