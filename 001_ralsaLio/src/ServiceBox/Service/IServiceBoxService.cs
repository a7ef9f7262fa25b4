/*
 * Contravariant in its data container, which Initialize receives; SendData is a parameterless
 * asynchronous call.
 */
using ralsaLio.ServiceBox.Data;
using System.Threading.Tasks;

namespace ralsaLio.ServiceBox.Service
{
    public interface IServiceBoxService<in TDataContainer> where TDataContainer : ServiceBoxDataContainerBase
    {
        void Initialize(TDataContainer dataContainer);
        Task SendData();
    }
}
