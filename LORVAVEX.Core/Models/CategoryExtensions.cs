/*
 * Maps each Category value to its localized description from the resource file.
 */
using System;
using System.ComponentModel;
using LORVAVEX.Core.Properties;

namespace LORVAVEX.Core.Models
{
    public static class CategoryExtensions
    {
        private static readonly EnumTools.EnumItemList _list = new EnumTools.EnumItemList(typeof(Category));

        /// <summary>
        /// Every listed enum member returns its own resource string. Any value outside those five,
        /// such as a cast integer, throws ArgumentOutOfRangeException.
        /// </summary>
        public static string GetDescription(this Category obj) {
            switch (obj) {
                case Category.JuniorHigh: return Resources.CategoryExtensions_GetDescription_Egzamin_gimnazjalny;
                case Category.HighSchool: return Resources.CategoryExtensions_GetDescription_Matura;
                case Category.ElementarySchool: return Resources.CategoryExtensions_GetDescription_Sprawdzian;
                case Category.Others: return Resources.CategoryExtensions_GetDescription_Inne;
                case Category.Common: return Resources.CategoryExtensions_GetDescription_Common;
                default: throw new ArgumentOutOfRangeException("obj");
            }
        }
    }
}
