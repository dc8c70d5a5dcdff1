/*
 * Records a data problem found while processing student data, with a code, the group and source it
 * concerns, and an optional trait name. Equality and hashing extend the base Issue's with Group
 * and Container, and Code and Trait are not compared here.
 */
using LORVAVEX.Core.Models;

namespace LORVAVEX.Common.Processor
{
  public class DataIssue : Issue
  {
    public enum IssueCodes
    {
      InsufficientHeadcount,
      NoRawModel,
      EntryResultMissing,
      ExitResultMissing,
      TraitMissing,
      InvalidEntryYear,
      ExamIsFrom2012Only,
      MixedYears,
      NoMmarTrait,
      NoGimData,
      NoSpData
    }

    public IStudentGroup Group { get; set; }
    public IStudentSource Container { get; set; }
    public IssueCodes Code { get; set; }
    public string Trait { get; set; }

    public bool Equals(DataIssue other)
    {
      if (ReferenceEquals(null, other))
      {
        return false;
      }
      if (ReferenceEquals(this, other))
      {
        return true;
      }
      // The static object.Equals calls let two null Groups or Containers count as equal.
      return base.Equals(other) && Equals(other.Group, Group) && Equals(other.Container, Container);
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj))
      {
        return false;
      }
      if (ReferenceEquals(this, obj))
      {
        return true;
      }
      // A non-DataIssue gives null from the cast, which the typed overload turns into false.
      return Equals(obj as DataIssue);
    }

    public override int GetHashCode()
    {
      // Overflow in the multiplications wraps instead of throwing, and null members add 0, so
      // issues that are equal here also hash alike when the base hash agrees.
      unchecked
      {
        int result = base.GetHashCode();
        result = (result*397) ^ (Group != null ? Group.GetHashCode() : 0);
        result = (result*397) ^ (Container != null ? Container.GetHashCode() : 0);
        return result;
      }
    }
  }
}
