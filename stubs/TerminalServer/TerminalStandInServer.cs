// Stands in for a card payment terminal that Velsara.Terminals talks to: B-protocol frames over UDP
// (the ČSOB client) or TCP (the KB client), or Nexo JSON messages by HTTP POST (the Sunmi client).
// It parses and checks each request with the library's own frame classes, approves a payment of the
// requested amount with an approval code it makes up, refuses the amount it was told to refuse,
// reverses or completes what it approved, and answers a connection test.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Velsara.Common.Extensions;
using Velsara.Terminals.Constants;
using Velsara.Terminals.Models.DataFields;
using Velsara.Terminals.Models.Datas;
using Velsara.Terminals.Models.Headers;
using Velsara.Terminals.Utils;

namespace TerminalServer
{
    public class TerminalStandInServer : IDisposable
    {
        private const string DefaultCrc = "A5A5";
        private const string ApprovedCode = "000";
        private const string RefusedAmountCode = "051";
        private const string NotPermittedCode = "056";
        // The time a customer takes at the terminal between the acknowledgement and the result.
        private const int CardTime = 300;

        private readonly string mode;
        private readonly IPEndPoint endPoint;
        private readonly decimal? refusedAmount;
        private readonly CancellationTokenSource stop = new CancellationTokenSource();
        private readonly Random random = new Random();
        private readonly object sync = new object();
        // Approval codes of approved payments, with their amounts, for reversal and completion.
        private readonly Dictionary<string, decimal> approvedPayments = new Dictionary<string, decimal>();
        private List<(string Id, string Value)> lastTransactionFields;
        private int sequenceNumber;

        private UdpClient udpClient;
        private TcpListener tcpListener;
        private HttpListener httpListener;

        public TerminalStandInServer(string mode, string host, int port, decimal? refusedAmount)
        {
            this.mode = mode;
            endPoint = new IPEndPoint(IPAddress.Parse(host), port);
            this.refusedAmount = refusedAmount;
        }

        public void Start()
        {
            switch (mode)
            {
                case "udp":
                    udpClient = new UdpClient(endPoint);
                    Task.Run(ServeUdp);
                    break;
                case "tcp":
                    tcpListener = new TcpListener(endPoint);
                    tcpListener.Start();
                    Task.Run(ServeTcp);
                    break;
                case "http":
                    httpListener = new HttpListener();
                    httpListener.Prefixes.Add($"http://{endPoint.Address}:{endPoint.Port}/");
                    httpListener.Start();
                    Task.Run(ServeHttp);
                    break;
                default:
                    throw new ArgumentException($"Unknown mode {mode}.");
            }
        }

        public void Dispose()
        {
            stop.Cancel();
            udpClient?.Dispose();
            tcpListener?.Stop();
            httpListener?.Close();
        }

        private async Task ServeUdp()
        {
            while (!stop.IsCancellationRequested)
            {
                UdpReceiveResult received;
                try
                {
                    received = await udpClient.ReceiveAsync(stop.Token);
                }
                catch (Exception) when (stop.IsCancellationRequested)
                {
                    return;
                }
                _ = AnswerAsync(received.Buffer, frame => udpClient.SendAsync(frame, frame.Length, received.RemoteEndPoint));
            }
        }

        private async Task ServeTcp()
        {
            while (!stop.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await tcpListener.AcceptTcpClientAsync(stop.Token);
                }
                catch (Exception) when (stop.IsCancellationRequested)
                {
                    return;
                }
                _ = Task.Run(() => ServeTcpClient(client));
            }
        }

        /// <summary>
        /// Reads frames from STX to ETX until the client closes the connection.
        /// </summary>
        private async Task ServeTcpClient(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var pending = new List<byte>();
                var buffer = new byte[4096];
                int read;
                try
                {
                    while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, stop.Token)) > 0)
                    {
                        pending.AddRange(buffer.Take(read));
                        int end;
                        while ((end = pending.IndexOf(TerminalConstants.MessageEnd)) >= 0)
                        {
                            var frame = pending.Take(end + 1).ToArray();
                            pending.RemoveRange(0, end + 1);
                            await AnswerAsync(frame, answer => stream.WriteAsync(answer, 0, answer.Length));
                        }
                    }
                }
                catch (Exception exception) when (exception is IOException || exception is OperationCanceledException || exception is ObjectDisposedException)
                {
                    // The client closed the connection, or the stand-in stops.
                }
            }
        }

        private async Task AnswerAsync(byte[] frame, Func<byte[], Task> send)
        {
            var answers = AnswerFrame(frame);
            for (int i = 0; i < answers.Count; i++)
            {
                if (i > 0)
                {
                    await Task.Delay(CardTime);
                }
                await send(answers[i]);
            }
        }

        /// <summary>
        /// The frames to send back in order: an acknowledgement and then the result for a
        /// transaction, the result alone for a service request, nothing for a confirmation or a
        /// frame that fails the checks.
        /// </summary>
        private List<byte[]> AnswerFrame(byte[] frame)
        {
            var answers = new List<byte[]>();
            if (frame.Length < TerminalConstants.HeaderLength + 2 ||
                frame[0] != TerminalConstants.MessageBegin ||
                frame[frame.Length - 1] != TerminalConstants.MessageEnd)
            {
                Console.WriteLine($"{mode}: not a B-protocol frame, ignored");
                return answers;
            }

            var header = new ResponseHeader(frame.SubArray(1, TerminalConstants.HeaderLength));
            var data = frame.SubArray(TerminalConstants.HeaderLength + 1, frame.Length - TerminalConstants.HeaderLength - 2);
            if (header.DataPartLength != data.Length ||
                (header.Crc != DefaultCrc && header.Crc != Crc16.CalculateCrc(data)))
            {
                Console.WriteLine($"{mode}: wrong length or CRC, frame ignored");
                return answers;
            }
            if (data.Length == 0)
            {
                Console.WriteLine($"{mode}: result confirmed");
                return answers;
            }

            List<DataField> fields;
            try
            {
                fields = new ResponseData(data).DataFields;
            }
            catch (NotImplementedException)
            {
                Console.WriteLine($"{mode}: unknown transaction type, frame ignored");
                return answers;
            }
            var transactionTypeField = fields.OfType<TransactionTypeField>().FirstOrDefault();
            if (transactionTypeField == null)
            {
                Console.WriteLine($"{mode}: no transaction type, frame ignored");
                return answers;
            }

            var transactionType = transactionTypeField.TransactionType;
            var result = new List<(string Id, string Value)> { (FieldIds.TransactionTypeFid, transactionTypeField.FieldData) };
            lock (sync)
            {
                switch (transactionType)
                {
                    case TransactionTypeEnum.NormalPurchase:
                    case TransactionTypeEnum.Preauthorization:
                        Purchase(fields, transactionType == TransactionTypeEnum.Preauthorization, result);
                        break;
                    case TransactionTypeEnum.CompletionOfPreauthorization:
                        Completion(fields, result);
                        break;
                    case TransactionTypeEnum.Reversal:
                        Reversal(fields, result);
                        break;
                    case TransactionTypeEnum.GetLastTransaction:
                        if (lastTransactionFields == null)
                        {
                            result.Add((FieldIds.ResponseCodeFid, NotPermittedCode));
                        }
                        else
                        {
                            result.AddRange(lastTransactionFields.Skip(1));
                        }
                        break;
                    default:
                        // Application info and passivation.
                        result.Add((FieldIds.ResponseCodeFid, ApprovedCode));
                        break;
                }
                if (transactionType != TransactionTypeEnum.GetAppInfo &&
                    transactionType != TransactionTypeEnum.Passivate &&
                    transactionType != TransactionTypeEnum.GetLastTransaction)
                {
                    lastTransactionFields = result;
                    answers.Add(CreateFrame('0', header.TerminalId, new List<(string Id, string Value)>()));
                }
            }
            answers.Add(CreateFrame('2', header.TerminalId, result));
            Console.WriteLine($"{mode}: {transactionType} -> {string.Join(" ", result.Select(f => f.Id + f.Value))}");
            return answers;
        }

        private void Purchase(List<DataField> fields, bool isPreauthorization, List<(string Id, string Value)> result)
        {
            var amountField = fields.OfType<Amount1Field>().FirstOrDefault();
            if (amountField == null)
            {
                result.Add((FieldIds.ResponseCodeFid, NotPermittedCode));
                return;
            }
            result.Add((FieldIds.Amount1Fid, amountField.FieldData));
            if (amountField.TotalAmount == refusedAmount)
            {
                result.Add((FieldIds.ResponseCodeFid, RefusedAmountCode));
                result.Add((FieldIds.ServerMessageFid, "ZAMITNUTO"));
                return;
            }

            var approvalCode = MakeCode();
            approvedPayments[approvalCode] = amountField.TotalAmount;
            result.Add((FieldIds.ResponseCodeFid, ApprovedCode));
            result.Add((FieldIds.ApprovalCodeFid, approvalCode));
            result.Add((FieldIds.PrimaryAccountNumberFid, "************" + random.Next(10000).ToString("0000")));
            result.Add((FieldIds.SequenceIdFid, "001001" + (++sequenceNumber % 1000).ToString("000")));
            result.Add((FieldIds.ServerMessageFid, "SCHVALENO"));
            if (isPreauthorization)
            {
                result.Add((FieldIds.CustomerDataFid, (char)TerminalConstants.GroupSeparator + SubfieldIds.PreauthorizationDataFid + MakeCode()));
            }
        }

        private void Completion(List<DataField> fields, List<(string Id, string Value)> result)
        {
            var approvalCode = fields.OfType<ApprovalCodeField>().FirstOrDefault()?.ApprovalCode;
            var amountField = fields.OfType<Amount1Field>().FirstOrDefault();
            bool known = approvalCode != null && amountField != null &&
                approvedPayments.TryGetValue(approvalCode, out decimal amount) && amountField.TotalAmount <= amount;
            if (known)
            {
                approvedPayments[approvalCode] = amountField.TotalAmount;
            }
            result.Add((FieldIds.ResponseCodeFid, known ? ApprovedCode : NotPermittedCode));
        }

        private void Reversal(List<DataField> fields, List<(string Id, string Value)> result)
        {
            var approvalCode = fields.OfType<ApprovalCodeField>().FirstOrDefault()?.ApprovalCode;
            bool known = approvalCode != null && approvedPayments.Remove(approvalCode);
            result.Add((FieldIds.ResponseCodeFid, known ? ApprovedCode : NotPermittedCode));
            result.Add((FieldIds.ServerMessageFid, known ? "STORNOVANO" : "NEZNAMA TRANSAKCE"));
        }

        private string MakeCode()
        {
            const string characters = "ABCDEFGHJKLMNPQRSTUVWXYZ0123456789";
            return new string(Enumerable.Range(0, 6).Select(_ => characters[random.Next(characters.Length)]).ToArray());
        }

        /// <summary>
        /// STX, the 36-character header (message number '0' acknowledges, '2' carries a result),
        /// the fields each led by the field separator, ETX.
        /// </summary>
        private static byte[] CreateFrame(char messageNumber, string terminalId, List<(string Id, string Value)> fields)
        {
            var data = new List<byte>();
            foreach (var field in fields)
            {
                data.Add(TerminalConstants.DataFieldBegin);
                data.AddRange(Encoding.ASCII.GetBytes(field.Id + field.Value));
            }
            var crc = data.Count == 0 ? DefaultCrc : Crc16.CalculateCrc(data.ToArray());
            var header = $"B{messageNumber}01{terminalId}{DateTime.Now:yyMMddHHmmss}0000{data.Count:X4}{crc}";

            var frame = new List<byte> { TerminalConstants.MessageBegin };
            frame.AddRange(Encoding.ASCII.GetBytes(header));
            frame.AddRange(data);
            frame.Add(TerminalConstants.MessageEnd);
            return frame.ToArray();
        }

        private async Task ServeHttp()
        {
            while (!stop.IsCancellationRequested)
            {
                HttpListenerContext context;
                try
                {
                    context = await httpListener.GetContextAsync();
                }
                catch (Exception) when (stop.IsCancellationRequested)
                {
                    return;
                }
                _ = Task.Run(() => AnswerNexo(context));
            }
        }

        /// <summary>
        /// Answers a SaleToPOIRequest with a SaleToPOIResponse of the same category; a body that is
        /// not such a request gets 400.
        /// </summary>
        private void AnswerNexo(HttpListenerContext context)
        {
            using (context.Response)
            {
                JToken request;
                try
                {
                    using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
                    request = JObject.Parse(reader.ReadToEnd())["SaleToPOIRequest"];
                }
                catch (JsonException)
                {
                    request = null;
                }
                var messageHeader = request?["MessageHeader"] as JObject;
                var category = (string)messageHeader?["MessageCategory"];
                JObject body;
                if (context.Request.HttpMethod != "POST" || messageHeader == null)
                {
                    body = null;
                }
                else if (category == "Diagnosis" && request["DiagnosisRequest"] != null)
                {
                    body = new JObject { ["Response"] = new JObject { ["Result"] = "Success" } };
                }
                else if (category == "Payment" && request["PaymentRequest"]?["PaymentTransaction"]?["AmountsReq"]?["RequestedAmount"]?.Type is JTokenType.Float or JTokenType.Integer)
                {
                    body = AnswerNexoPayment((JObject)request["PaymentRequest"]);
                }
                else
                {
                    body = null;
                }

                if (body == null)
                {
                    Console.WriteLine("http: not a Nexo request, answered 400");
                    context.Response.StatusCode = 400;
                    return;
                }

                messageHeader["MessageType"] = "Response";
                var response = new JObject
                {
                    ["SaleToPOIResponse"] = new JObject
                    {
                        ["MessageHeader"] = messageHeader,
                        [category + "Response"] = body
                    }
                };
                Console.WriteLine($"http: {category} -> {body["Response"].ToString(Formatting.None)}");
                var bytes = Encoding.UTF8.GetBytes(response.ToString(Formatting.None));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
        }

        private JObject AnswerNexoPayment(JObject paymentRequest)
        {
            var amount = (decimal)paymentRequest["PaymentTransaction"]["AmountsReq"]["RequestedAmount"];
            var body = new JObject { ["SaleData"] = paymentRequest["SaleData"] };
            if (amount == refusedAmount)
            {
                body["Response"] = new JObject { ["Result"] = "Failure", ["ErrorCondition"] = "Refusal", ["AdditionalResponse"] = "Declined" };
                return body;
            }

            string approvalCode;
            lock (sync)
            {
                approvalCode = MakeCode();
                approvedPayments[approvalCode] = amount;
            }
            body["Response"] = new JObject { ["Result"] = "Success" };
            body["PaymentResult"] = new JObject
            {
                ["AmountsResp"] = new JObject { ["Currency"] = paymentRequest["PaymentTransaction"]["AmountsReq"]["Currency"], ["AuthorizedAmount"] = amount },
                ["PaymentAcquirerData"] = new JObject { ["ApprovalCode"] = approvalCode }
            };
            return body;
        }
    }
}
