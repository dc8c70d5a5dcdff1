/*
 * Maps each of the five SchoolType values to localized display text from Resources. The lookup
 * uses Resources.Culture, or the current UI culture when that is null. Any other value throws
 * ArgumentOutOfRangeException. The static _list is built once, from the SchoolType type, when the
 * class initializes.
 */
using System;
using EnumTools;
using LORVAVEX.Core.Properties;

namespace LORVAVEX.Core.Models
{
  public static class SchoolTypeExtensions
  {
    public static string GetDescription(this SchoolType obj)
    {
      switch (obj)
      {
        case SchoolType.Unknown:
          return Resources.SchoolTypeExtensions_GetDescription_Nieznana;

        case SchoolType.Podstawowa:
          return Resources.SchoolTypeExtensions_GetDescription_Podstawowa;

        case SchoolType.Gimnazjum:
          return Resources.SchoolTypeExtensions_GetDescription_Gimnazjum;

        case SchoolType.Liceum:
          return Resources.SchoolTypeExtensions_GetDescription_Liceum;

        case SchoolType.Technikum:
          return Resources.SchoolTypeExtensions_GetDescription_Technikum;

        default: throw new ArgumentOutOfRangeException("obj");
      }
    }

    private static readonly EnumItemList _list = new EnumItemList(typeof (SchoolType));
  }
}
