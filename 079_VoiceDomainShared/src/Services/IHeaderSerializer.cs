namespace Voice.Domain.Shared.Services;

/// <summary>
/// Сериализация и десериализация класса из строки
/// </summary>
/// <typeparam name="T">Тип сериализуемого класса</typeparam>
public interface IHeaderSerializer<T> where T : class
{
    /// <summary>
    /// Сериализация контроллера
    /// </summary>
    /// <param name="item">Контроллер структуры</param>
    /// <returns>Сериализованная строка</returns>
    string? Serialize(T item);

    /// <summary>
    /// Десериализация контроллера
    /// </summary>
    /// <param name="data">Строка, содержащий серилизованный контроллер</param>
    T? Deserialize(string data);
}
