/// <summary>
/// Told the new balance whenever Player's gold changes.
/// </summary>
public interface GoldListener {

	void UpdateGold(int ingold);
}
