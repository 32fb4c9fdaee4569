/*
 * Fills in missing X and Y axes on an axis-aware object, using axes taken from a chart. InitAxes
 * works from the chart, target and range flag given to the constructor. For each null axis it
 * picks the chart's primary axis, falls back to the secondary one, and leaves the axis null when
 * neither passes IsAxisValid.
 */
using System.Windows;
using Dalravia.Charts.Primitives;

namespace Dalravia.Charts
{
  internal class AxisInitialisationHelper
  {
    private Chart _chart;
    private IAxisAware _axisAware;
    private bool _rangeSet;

    public AxisInitialisationHelper()
    {
    }

    public AxisInitialisationHelper(Chart chart, IAxisAware axisAware, bool actualRangeSet)
    {
      _chart = chart;
      _axisAware = axisAware;
      _rangeSet = actualRangeSet;
    }

    /// <summary>
    /// An instance made with the parameterless constructor has a null target, so this returns at
    /// once.
    /// </summary>
    public void InitAxes()
    {
      if (_axisAware == null) { return; }

      if (_axisAware.XAxis == null)
      {
        _axisAware.XAxis = FindBestXAxis(_chart, _axisAware.XAxis, _rangeSet);
      }
    
      if (_axisAware.YAxis == null)
      {
        _axisAware.YAxis = FindBestYAxis(_chart, _axisAware.YAxis, _rangeSet);
      }
    }

    /// <summary>
    /// A non-null axis argument is returned unchanged, and a null chart gives null; FindBestYAxis
    /// follows the same order.
    /// </summary>
    public IAxis FindBestXAxis(Chart chart, IAxis axis, bool actualRangeSet)
    {
      if (axis != null)
      {
        return axis;
      }

      if (chart != null)
      {
        if (chart.XAxis != null && IsAxisValid(chart.XAxis, actualRangeSet))
        {
          return chart.XAxis;
        }
        if (chart.SecondaryXAxis != null && IsAxisValid(chart.SecondaryXAxis, actualRangeSet))
        {
          return chart.SecondaryXAxis;
        }
      }

      return null;
    }

    public IAxis FindBestYAxis(Chart chart, IAxis axis, bool actualRangeSet)
    {
      if (axis != null)
      {
        return axis;
      }

      if (chart != null)
      {
        if (chart.YAxis != null && IsAxisValid(chart.YAxis, actualRangeSet))
        {
          return chart.YAxis;
        }
        if (chart.SecondaryYAxis != null && IsAxisValid(chart.SecondaryYAxis, actualRangeSet))
        {
          return chart.SecondaryYAxis;
        }
      }

      return null;
    }

    private bool IsAxisValid(IAxis axis, bool actualRangeSet)
    { 
      // When the flag is off, any non-null axis qualifies; when it is on, the axis also needs a
      // non-null ActualRange.
      if (!actualRangeSet)
      {
        return true;
      }
      if (axis.ActualRange != null)
      {
        return true;
      }
      return false;
    }
  }
}
