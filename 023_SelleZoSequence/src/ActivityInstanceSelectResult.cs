using System.Collections;
using System.Collections.Generic;

namespace SelleZo.Sequence
{
    internal sealed class ActivityInstanceSelectResult : IEnumerable<ActivityInstance>
    {
    	private readonly ActivityInstanceEnumerator e;
    	
		internal ActivityInstanceSelectResult(ActivityInstanceEnumerator e)
        {
			this.e = e;
        }

    	/// <summary>
    	/// Both overloads return the same wrapped enumerator object rather than creating a new one.
    	/// </summary>
    	public IEnumerator<ActivityInstance> GetEnumerator()
        {
            return this.e;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.e;
        }
    }
}
