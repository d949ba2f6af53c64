/*
 * Score ticket. Both SetTicket overloads stamp the kind as SCORE. The object overload unboxes a
 * long and stores it as endTime for TIME, or narrows it to the use count for COUNT.
 */
using UnityEngine;

public class ScoreTicket : Ticket
{
	public ScoreTicket()
	{
	}

	public override void SetTicket(PERIODKIND _periodKind, object during)
	{
		ticketKind = KIND.SCORE;
		periodKind = _periodKind;

		if (periodKind == PERIODKIND.TIME)
		{
			endTime = (long)during;
		}
		else if (periodKind == PERIODKIND.COUNT)
		{
			this.during = (int)(long)during;
		}
	}

	/// <summary>
	/// This overload stores both endTime and during whatever the period kind is.
	/// </summary>
	public override void SetTicket(PERIODKIND _periodKind, long _endTime, int _during)
	{
		ticketKind = KIND.SCORE;
		periodKind = _periodKind;
		endTime = _endTime;
		during = _during;
	}
}
