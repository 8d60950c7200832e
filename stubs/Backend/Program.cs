// Stands in for the client's REST backend and its push channel, which can't be had here.
// Usage: Backend <port> <accounts.json> [<pushPort>]
// REST on http://127.0.0.1:<port>/ (fixed-host paths at the root; the domain reply points restapi,
// php_restapi and new_php_restapi at rest/, php/ and newphp/ under it); the push channel and the
// instant-messaging POST on https/wss 127.0.0.1:<pushPort> (default port+1), the domain's uim base.
// State lives in memory: the accounts read at start, the tokens issued, what clients post.
using Backend;

int port = int.Parse(args[0]);
int pushPort = args.Length > 2 ? int.Parse(args[2]) : port + 1;
var store = new Store(File.ReadAllText(args[1]), $"http://127.0.0.1:{port}/", $"127.0.0.1:{pushPort}/");
var push = new PushServer(store, pushPort);
var rest = new RestServer(store, push, port);
push.Start();
rest.Start();
Console.WriteLine($"ready http://127.0.0.1:{port}/ push 127.0.0.1:{pushPort}");
Thread.Sleep(Timeout.Infinite);
