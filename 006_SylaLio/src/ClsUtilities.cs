/// <summary>
/// Utilerias de clsFHL_Incidencia; no expone miembros.
/// </summary>
public class ClsUtilities
{
}
