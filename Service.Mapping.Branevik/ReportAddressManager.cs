/*
 * Encodes a comparable type and a comp index as one integer label id, computed as typeId * 100 +
 * compIndex, with typeId taken from a fixed table. Each id is paired with a street. Add registers
 * a street and returns its id. Get decodes any id and reports whether a street was registered. For
 * example, RES_CONDO with index 3 gives 203.
 */
using System.Collections.Generic;

using Branevik.Lib.Tra;

namespace Service.Mapping.Branevik
{
  /// <summary>
  /// This class manages the labelId -> street mapping for the SFR/4
  /// integration.
  /// </summary>
  public class ReportAddressManager
  {
    #region Fields

    /// <summary>
    /// Add uses Dictionary.Add, so registering the same label id twice throws ArgumentException.
    /// </summary>
    private readonly Dictionary<int, string> streets;
    /// <summary>
    /// Type-id table with unique keys and values: 0 to 6, 8 to 12, 13 for NA and 113 to 117 for the
    /// STPO types.
    /// </summary>
    private readonly Dictionary<int, TraComparableType> compTypeIds;

    #endregion Fields

    #region Constructors

    public ReportAddressManager()
    {
      this.streets = new Dictionary<int, string>();
      this.compTypeIds = new Dictionary<int, TraComparableType>(14);
      compTypeIds.Add(13, TraComparableType.NA);
      compTypeIds.Add(0, TraComparableType.RES_GENERAL);
      compTypeIds.Add(1, TraComparableType.RES_MULTFAM);
      compTypeIds.Add(2, TraComparableType.RES_CONDO);
      compTypeIds.Add(3, TraComparableType.RES_PUBHOUS);
      compTypeIds.Add(4, TraComparableType.RES_ASSISTED_CARE);
      compTypeIds.Add(5, TraComparableType.RES_HOMELESS);
      compTypeIds.Add(6, TraComparableType.RES_MOBILEPARK);
      compTypeIds.Add(8, TraComparableType.COM_FIRSTLAST);
      compTypeIds.Add(9, TraComparableType.COM_ROUTES_BETWEEN);
      compTypeIds.Add(10, TraComparableType.COM_FIRST_RNG);
      compTypeIds.Add(11, TraComparableType.COM_LAST_RNG);
      compTypeIds.Add(12, TraComparableType.COM_MIDDLE_RNG);
      compTypeIds.Add(113, TraComparableType.RES_STPO_GENERAL);
      compTypeIds.Add(114, TraComparableType.RES_STPO_MULTFAM);
      compTypeIds.Add(115, TraComparableType.RES_STPO_CONDO);
      compTypeIds.Add(116, TraComparableType.RES_STPO_PUBHOUS);
      compTypeIds.Add(117, TraComparableType.RES_STPO_ASSISTED_CARE);
    }

    #endregion Constructors

    #region Public methods

    /// <summary>
    /// The comp index must be 0 to 99 to decode correctly. For example, RES_CONDO with index 105
    /// gives 305, which Get reads back as type id 3, comp 5.
    /// </summary>
    public int Add(TraComparableType addressType, int compIndex, string street)
    {
      int labelId = CreateLabelId(addressType, compIndex);
      this.streets.Add(labelId, street);
      return labelId;
    }

    /// <summary>
    /// The type and index are decoded even when false is returned. An id whose hundreds part is not
    /// a table key makes the indexer in ParseLabelId throw KeyNotFoundException.
    /// </summary>
    public bool Get(int key, out TraComparableType addressType, out int compIndex,
                    out string street)
    {
      this.ParseLabelId(key, out addressType, out compIndex);
      if (this.streets.ContainsKey(key))
      {
        street = this.streets[key];
        return true;
      }
      else
      {
        street = null;
        return false;
      }
    }

    #endregion Public methods

    #region Private methods

    /// <summary>
    /// Linear search of the table. A type not found leaves typeId at 0, which decodes back as
    /// RES_GENERAL.
    /// </summary>
    private int CreateLabelId(TraComparableType traAddressType, int compIndex)
    {
      // search for the com type and get the id value
      int typeId = 0;
      foreach (KeyValuePair<int, TraComparableType> pair in this.compTypeIds)
      {
        int value = pair.Key;
        TraComparableType type = pair.Value;
        if (type == traAddressType)
        {
          typeId = value;
          break;
        }
      }
      return typeId * 100 + compIndex;
    }

    /// <summary>
    /// Reverses CreateLabelId. For example, 1152 gives table key 11, which is COM_LAST_RNG, with
    /// comp index 52.
    /// </summary>
    private void ParseLabelId(int id, out TraComparableType traAddressType,
                              out int compIndex)
    {
      // the leading digits make up the comp type id
      int compTypeIndex = id / 100;
      // the compType will be zero if it is for a non-com, non-res street
      traAddressType = this.compTypeIds[compTypeIndex];
      compIndex = id % 100;
    }

    #endregion Private methods
  }
}
