/*
 * Implements the activation interface by creating a new activate or deactivate command on each
 * call and running it on the given product.
 */
namespace TrialActivation
{
    internal class TrialActivationCommands : Devart.DbForge.Core.Trial.IActivationCommands
    {
        public void Activate(Devart.Shell.IProductInfo product)
        {
            new Devart.DbForge.Trial.ActivateCommand().Execute(product);
        }

        public void Deactivate(Devart.Shell.IProductInfo product)
        {
            new Devart.DbForge.Trial.DeactivateCommand().Execute(product);
        }
    }
}
