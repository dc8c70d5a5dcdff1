// Plain stand-in for the Visifire enums LORVAVEX uses (Visifire for WPF): the members it names.
namespace Visifire.Charts
{
    public enum RenderAs
    {
        Column,
        Line,
        Point,
        Area,
        StackedColumn,
        StackedColumn100,
        CandleStick
    }

    public enum LineStyles
    {
        Solid,
        Dashed
    }

    public enum BorderStyles
    {
        Solid
    }

    public enum LabelStyles
    {
        Inside
    }
}

namespace Visifire.Commons
{
    public enum MarkerTypes
    {
        Circle,
        Square,
        Triangle,
        Cross,
        Diamond,
        Line
    }
}
