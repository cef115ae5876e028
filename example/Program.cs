/*
 * Demonstrates the framework in two steps: it calls Greeter.Greet through an active-object proxy
 * on a scheduler and prints the result, then runs a file command whose piece callback appends each
 * byte array to the COPY stream and whose progress callback prints a percentage line. Main returns
 * 1 when there are fewer than two arguments or the command fails, and 0 when the command's future
 * succeeded.
 */
using System;
using System.IO;
using Tordara.ActiveObject.Framework;
using Tordara.Command;

namespace Tordara.Example
{
    public class Greeter
    {
        [Operation(OperationPriorityId.Normal, typeof(Operation<string>), "CanGreet")]
        public string Greet(string name)
        {
            return "Hello, " + name + "!";
        }

        private bool CanGreet()
        {
            return true;
        }
    }

    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: Example SOURCE COPY");
                return 1;
            }

            using (ActiveScheduler scheduler = new ActiveScheduler())
            using (FileStream copy = new FileStream(args[1], FileMode.Create, FileAccess.Write))
            {
                var greeter = new CustomActiveObjectProxy<Greeter>();
                Console.WriteLine(greeter.Execute<string>(scheduler, "Greet", new object[] { "Tordara" }).Value);

                var command = new ProcessFileByPiecesCommand(args[0], OperationPriorityId.Normal);
                command.OnProcessFilePiece = bytes => copy.Write(bytes, 0, bytes.Length);
                command.OnProcessFileProgress = progress => Console.WriteLine("{0}%", progress);

                var servantProxy = new ActiveObjectProxyServant();
                Future future = servantProxy.ExecuteAll<int>(scheduler, typeof(ServantOperation<int>), command, OperationPriorityId.Normal, 0);
                // Waiting keeps the stream and scheduler open until the command finishes; leaving
                // the using blocks early would dispose them while callbacks may still write.
                future.Wait();
                Console.WriteLine("Copy: {0}", future.State);
                return future.HasSucceeded ? 0 : 1;
            }
        }
    }
}
