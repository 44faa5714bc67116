/// <summary>
/// Lists the turn kinds: resource building, house building, action, taxes and reward.
/// </summary>
public enum TurnType { ResourceBuilding, HouseBuilding, Action, Taxes, Reward };
