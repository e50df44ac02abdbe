/*
 * Abstract data-bound base for conditional activities; it adds no members.
 */
using System;

namespace SelleZo.Sequence.Activities
{
  [Serializable]
  public abstract class ConditionalActivity : DataBoundActivity
  {
    protected ConditionalActivity()
    {
    }
  }
}
