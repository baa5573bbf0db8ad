/// <summary>
/// Anything that carries a readable and writable PoweredParent flag.
/// </summary>
public interface IElectrical
{
	bool PoweredParent { get; set; }
}
