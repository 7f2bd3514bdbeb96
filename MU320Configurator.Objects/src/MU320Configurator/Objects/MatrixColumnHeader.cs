namespace MU320Configurator.Objects
{
    /// <summary>
    /// Column header of a <see cref="MatrixDataGrid"/>; nothing reads its members yet.
    /// </summary>
    public class MatrixColumnHeader
    {
    }
}
