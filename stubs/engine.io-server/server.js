// Launcher of the npm engine.io server (revision 3 clients allowed) on 127.0.0.1 for the runs and
// tests: node server.js PORT [KEY CERT]. Port 0 takes a free port; with a key and a certificate
// it serves https and wss; PING_INTERVAL (ms) shortens the heartbeat. It echoes each message and
// prints one JSON line per event.
const fs = require('fs');
const engine = require('engine.io');

const [port = '0', key, cert] = process.argv.slice(2);
const http = key
  ? require('https').createServer({ key: fs.readFileSync(key), cert: fs.readFileSync(cert) })
  : require('http').createServer();
const server = engine.attach(http, { allowEIO3: true, pingInterval: Number(process.env.PING_INTERVAL) || 25000 });
const log = (line) => console.log(JSON.stringify(line));

server.on('connection', (socket) => {
  const id = socket.id;
  log({ event: 'connection', id, transport: socket.transport.name, query: socket.request._query });
  socket.on('message', (data) => {
    log(typeof data === 'string' ? { event: 'message', id, text: data } : { event: 'message', id, binary: Buffer.from(data).toString('base64') });
    socket.send(data);
  });
  socket.on('upgrade', (transport) => log({ event: 'upgrade', id, transport: transport.name }));
  socket.on('close', (reason) => log({ event: 'close', id, reason }));
});
http.listen(Number(port), '127.0.0.1', () => log({ event: 'listening', port: http.address().port }));
