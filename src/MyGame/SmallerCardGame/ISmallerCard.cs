/// <summary>
/// Callbacks that receive an output amount, a level for drag and merge events, or no argument.
/// </summary>
public interface ISmallerCard
{
    void UpAllCarsOutput(ulong output);
    void UpDragAnalysis(int level);
    void EachDragMerge(int level);
    void SmallerCardAction();
    void ClickAdsGift();
}
