// Stand-in for the TalkingData Game Analytics SDK (global namespace). No analytics service exists here:
// every call is recorded, in order, as a string in TalkingDataGA.calls ("Name|arg1|arg2...", numbers in
// invariant culture), e.g. "OnStart|appId|channel", "SetAccount|u1", "SetLevel|u1|5", "OnBegin|m1".
using System.Collections.Generic;
using System.Globalization;

public class TalkingDataGA
{
	public static readonly List<string> calls = new List<string>();

	public static void OnStart(string appID, string channelId)
	{
		Record("OnStart", appID, channelId);
	}

	public static void OnEnd()
	{
		Record("OnEnd");
	}

	internal static void Record(string name, params object[] args)
	{
		string line = name;
		foreach (object a in args) line += "|" + System.Convert.ToString(a, CultureInfo.InvariantCulture);
		lock (calls) calls.Add(line);
	}
}

// An account as SetAccount returns it: keeps the id, name, level and game server set on it.
public class TDGAAccount
{
	static readonly Dictionary<string, TDGAAccount> accounts = new Dictionary<string, TDGAAccount>();

	public string accountId { get; private set; }
	public string accountName { get; private set; }
	public int level { get; private set; }
	public string gameServer { get; private set; }

	public static TDGAAccount SetAccount(string accountId)
	{
		TalkingDataGA.Record("SetAccount", accountId);
		TDGAAccount account;
		lock (accounts) {
			if (!accounts.TryGetValue(accountId ?? string.Empty, out account)) {
				account = new TDGAAccount { accountId = accountId };
				accounts[accountId ?? string.Empty] = account;
			}
		}
		return account;
	}

	public void SetAccountName(string accountName)
	{
		this.accountName = accountName;
		TalkingDataGA.Record("SetAccountName", accountId, accountName);
	}

	public void SetLevel(int level)
	{
		this.level = level;
		TalkingDataGA.Record("SetLevel", accountId, level);
	}

	public void SetGameServer(string gameServer)
	{
		this.gameServer = gameServer;
		TalkingDataGA.Record("SetGameServer", accountId, gameServer);
	}
}

public class TDGAItem
{
	public static void OnPurchase(string item, int itemNumber, double priceInVirtualCurrency)
	{
		TalkingDataGA.Record("OnPurchase", item, itemNumber, priceInVirtualCurrency);
	}
}

public class TDGAMission
{
	public static void OnBegin(string missionId)
	{
		TalkingDataGA.Record("OnBegin", missionId);
	}

	public static void OnCompleted(string missionId)
	{
		TalkingDataGA.Record("OnCompleted", missionId);
	}

	public static void OnFailed(string missionId, string cause)
	{
		TalkingDataGA.Record("OnFailed", missionId, cause);
	}
}

public class TDGAVirtualCurrency
{
	public static void OnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType)
	{
		TalkingDataGA.Record("OnChargeRequest", orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount, paymentType);
	}

	public static void OnChargeSuccess(string orderId)
	{
		TalkingDataGA.Record("OnChargeSuccess", orderId);
	}

	public static void OnReward(double virtualCurrencyAmount, string reason)
	{
		TalkingDataGA.Record("OnReward", virtualCurrencyAmount, reason);
	}
}
