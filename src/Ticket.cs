/*
 * Base for time-limited or use-limited tickets, with subclasses fixing the kind in SetTicket.
 * UseTicket computes an end time, calls the virtual SetTicket, and writes the period kind and
 * value into the saved record at index ticketKind. IsAvailable checks validity and, for count
 * tickets, spends one use. When a ticket runs out, it marks the record with -1 and drops back to
 * PERIODKIND.NONE.
 */
using JsonFx.Json;
using System;
using UnityEngine;

public class Ticket
{
	public enum KIND
	{
		NONE		= -1,
		COIN		= 0,
		GARBAGE		= 1,
		SCORE		= 2,
		MAX			= 3,
	}

	public enum PERIODKIND
	{
		NONE		= -1,
		TIME		= 0,
		COUNT		= 1,
	}

	/// <summary>
	/// Ticks of DateTime.Now after which a TIME ticket expires; unused for COUNT.
	/// </summary>
	protected long			endTime;
	protected int			during;

	protected PERIODKIND	periodKind	= PERIODKIND.NONE;
	protected KIND			ticketKind	= KIND.NONE;

	public Ticket()
	{
	}

	public PERIODKIND GetPeriodKind
	{
		get	{ return periodKind; }
	}

	public KIND GetTicketKindd
	{
		get { return ticketKind; }
	}

	public virtual void SetTicket(PERIODKIND _periodKind, object during)
	{
	}

	public virtual void SetTicket(PERIODKIND _periodKind, long _endTime, int during)
	{
	}

	/// <summary>
	/// The end time is _endTime plus _during hours, stored as ticks. For example, _during 24 gives
	/// a day from _endTime. The record index comes from ticketKind, which only the subclass
	/// SetTicket sets. The saved record holds the tick end time for TIME or the raw use count for
	/// COUNT.
	/// </summary>
	public void UseTicket(PERIODKIND _periodKind, DateTime _endTime, int _during)
	{

        _endTime = _endTime.AddHours(_during);
        endTime = _endTime.Ticks;
		SetTicket(_periodKind, endTime, _during);

		DataContainer<Data.Root>.Data.gameData.record.ticketPeriodKind[(int)ticketKind] = ((int)_periodKind);
		if (_periodKind == PERIODKIND.TIME)
		{
			DataContainer<Data.Root>.Data.gameData.record.ticketPeriod[(int)ticketKind] = endTime;
		}
		else if (_periodKind == PERIODKIND.COUNT)
		{
			DataContainer<Data.Root>.Data.gameData.record.ticketPeriod[(int)ticketKind] = _during;
		}
		DataContainer<Data.Root>.Data.gameData.SaveContext();
	}

	/// <summary>
	/// Has side effects: every true result for a COUNT ticket spends a use. With during 2, two
	/// calls return true (leaving 1, then 0), and the third returns false and clears the ticket.
	/// Each call persists the change.
	/// </summary>
	public bool IsAvailable()
	{
		if (periodKind == PERIODKIND.TIME)
		{
			long curTime = DateTime.Now.Ticks;
			if (curTime < endTime)
			{
				return true;
			}
			else
			{
				DataContainer<Data.Root>.Data.gameData.record.ticketPeriodKind[(int)ticketKind] = -1;
				DataContainer<Data.Root>.Data.gameData.SaveContext();
				periodKind = PERIODKIND.NONE;
			}
		}
		else if (periodKind == PERIODKIND.COUNT)
		{
			if (during > 0)
			{
				--during;
				DataContainer<Data.Root>.Data.gameData.record.ticketPeriod[(int)ticketKind] = during;
				DataContainer<Data.Root>.Data.gameData.SaveContext();
				return true;
			}
			else
			{
				DataContainer<Data.Root>.Data.gameData.record.ticketPeriodKind[(int)ticketKind] = -1;
				DataContainer<Data.Root>.Data.gameData.SaveContext();
				periodKind = PERIODKIND.NONE;
			}
		}

		return false;
	}

	public static Ticket CreateTicket(KIND _ticketKind)
	{
		switch (_ticketKind)
		{
			case KIND.COIN:		return new CoinTicket();
			case KIND.GARBAGE:	return new GarbageTicket();
			case KIND.SCORE:	return new ScoreTicket();
		}

		// Any kind other than COIN, GARBAGE or SCORE, including NONE and MAX, yields null.
		return null;
	}
}
