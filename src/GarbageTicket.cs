/*
 * Garbage ticket. Both SetTicket overloads stamp the kind as GARBAGE. The object overload needs a
 * boxed long: it stores it as endTime for TIME, or narrows it to the use count for COUNT.
 */
using UnityEngine;

public class GarbageTicket : Ticket
{
	public GarbageTicket()
	{
	}

	public override void SetTicket(PERIODKIND _periodKind, object during)
	{
		ticketKind = KIND.GARBAGE;
		periodKind = _periodKind;

		if (periodKind == PERIODKIND.TIME)
		{
			endTime = (long)during;
		}
		else if (periodKind == PERIODKIND.COUNT)
		{
			// Any kind other than TIME or COUNT leaves endTime and during untouched.
			this.during = (int)(long)during;
		}
	}

	public override void SetTicket(PERIODKIND _periodKind, long _endTime, int _during)
	{
		ticketKind = KIND.GARBAGE;
		periodKind = _periodKind;
		endTime = _endTime;
		during = _during;
	}
}
