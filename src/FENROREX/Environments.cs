namespace FENROREX
{
    /// <summary>
    /// The scenes a letter is traced in; each name is the address of its prefab
    /// ("ABC/Addressable_Resources/Prefabs/Environments/&lt;name&gt;.prefab"). Countryside stays
    /// last: ABCGameController picks at random from the first value up to it.
    /// </summary>
    public enum Environments
    {
        Road,
        Pizza,
        Countryside
    }
}
