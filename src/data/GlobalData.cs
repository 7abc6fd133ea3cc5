namespace data
{
    /// <summary>
    /// Common base of the records that stand behind a scene object (pets, items) and of the
    /// player's record, which carries the server config.
    /// </summary>
    public abstract class GlobalData
    {
        public ConfigData configData;

        public virtual string GetUserItemId()
        {
            return null;
        }
    }
}
