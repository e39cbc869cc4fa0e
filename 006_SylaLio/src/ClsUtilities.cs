/// <summary>
/// Utilerias de clsFHL_Incidencia; por ahora no expone miembros.
/// </summary>
public class ClsUtilities
{
}
