/*
 * Names the client transport a logged exchange used; UdpClient is default.
 */
namespace Velsara.Terminals.Models.Log
{
    public enum CommunicationTypeEnum
    {
        UdpClient,
        TcpClient,
        HttpClient
    }
}
