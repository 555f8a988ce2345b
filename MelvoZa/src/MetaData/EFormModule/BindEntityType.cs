namespace MelvoZa.MetaData.EFormModule
{
    /// <summary>
    /// The kinds of entity that a meta type's form record is bound to (the entity type of an entity-meta map).
    /// </summary>
    public enum BindEntityType
    {
        DmsFolder = 1,
        DmsFile = 2
    }
}
