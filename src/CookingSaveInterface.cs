/// <summary>
/// Adapts a CookingSave to ISaveInterface by appending each pack to its toSave list, nulls and
/// duplicates included.
/// </summary>
public class CookingSaveInterface : ISaveInterface
{
    private CookingSave CookingSave { get; set; }

    public CookingSaveInterface(CookingSave cookingSave)
    {
        CookingSave = cookingSave;
    }


    public void AddSaveable(ISavePack saveable)
    {

        CookingSave.toSave.Add(saveable);
    }
}
