namespace Garrotro.ProjectMate.ExchangeSync.Configuration
{
    /// <summary>
    /// Элемент конфигурации, различаемый по имени
    /// </summary>
    public interface INamedElement
    {
        string Name { get; }
    }
}
