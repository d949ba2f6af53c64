/*
 * Coin ticket. Both SetTicket overloads stamp the kind as COIN. The object overload needs a boxed
 * long: it stores it as endTime for TIME, or as the use count (during) for COUNT.
 */
using UnityEngine;

public class CoinTicket : Ticket
{
	public CoinTicket()
	{
	}

	public override void SetTicket(PERIODKIND _periodKind, object during)
	{
		ticketKind = KIND.COIN;
		periodKind = _periodKind;

		if (periodKind == PERIODKIND.TIME)
		{
			endTime = (long)during;
		}
		else if (periodKind == PERIODKIND.COUNT)
		{
			// The double cast first unboxes a long and then narrows it, so a boxed int passed here
			// throws InvalidCastException.
			this.during = (int)(long)during;
		}
	}

	public override void SetTicket(PERIODKIND _periodKind, long _endTime, int _during)
	{
		ticketKind = KIND.COIN;
		periodKind = _periodKind;
		endTime = _endTime;
		during = _during;
	}
}
