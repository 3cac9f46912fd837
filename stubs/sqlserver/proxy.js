// Stand-in for SQL Server: a proxy between the program's ODBC connection and MariaDB.
// It rewrites the T-SQL that MariaDB lacks in each COM_QUERY (0x03) and COM_STMT_PREPARE (0x16)
// packet whose sequence byte is 0, and passes every other byte through unchanged.
// The rules come from the statements the program sends.
'use strict';
const net = require('net');

const listenPort = Number(process.env.SQLSERVER_PORT || 11433);
const mariadbPort = Number(process.env.MARIADB_PORT || 13306);
const months = { jan: '01', feb: '02', mar: '03', apr: '04', may: '05', jun: '06', jul: '07', aug: '08', sep: '09', oct: '10', nov: '11', dec: '12' };

function rewrite(sql) {
  let limit = '';
  sql = sql
    .replace(/^\s*exec\s+\[?(\w+)\]?\s*([\s\S]*?)\s*$/i, 'CALL $1($2)')
    .replace(/\bselect\s+top\s+(\d+)\s+/i, (m, n) => { limit = ' LIMIT ' + n; return 'select '; })
    .replace(/\bgetdate\(\)\s*-\s*(\d+)/gi, '(now() - interval $1 day)')
    .replace(/\bgetdate\(\)/gi, 'now()')
    .replace(/\bconvert\s*\(\s*varchar\s*\(\s*10\s*\)\s*,\s*([\w.]+(?:\(\))?)\s*,\s*120\s*\)/gi, "date_format($1,'%Y-%m-%d')")
    .replace(/\bconvert\s*\(\s*char\s*\(\s*15\s*\)\s*,\s*([\w.]+)\s*,\s*106\s*\)/gi, "date_format($1,'%d %b %Y')")
    .replace(/\bas\s+varchar\s*\)/gi, 'as char)')
    .replace(/\bnumeric\s*\((\d+)\s*,\s*(\d+)\s*\)/gi, 'decimal($1,$2)')
    .replace(/'(\d{2})\/([a-z]{3})\/(\d{4})'/gi, (m, d, mon, y) => months[mon.toLowerCase()] ? `'${y}-${months[mon.toLowerCase()]}-${d}'` : m);
  if (/\bunion\b/i.test(sql)) {
    // MariaDB orders a union by the names of its result columns only
    sql = sql.replace(/(\border\s+by\s+)([^()']*)$/i, (m, orderBy, columns) => orderBy + columns.replace(/\b\w+\.(\w+)/g, '$1'));
  }
  return limit ? sql.replace(/[\s;]*$/, limit) : sql;
}

function rewritePacket(packet) {
  const command = packet[4];
  if (packet[3] !== 0 || (command !== 0x03 && command !== 0x16)) return packet;
  const body = Buffer.from(rewrite(packet.subarray(5).toString('utf8')), 'utf8');
  if (body.length + 1 >= 0xffffff) return packet;
  const head = Buffer.alloc(5);
  head.writeUIntLE(body.length + 1, 0, 3);
  head[4] = command;
  return Buffer.concat([head, body]);
}

net.createServer(client => {
  const server = net.connect(mariadbPort, '127.0.0.1');
  let pending = Buffer.alloc(0);
  client.on('data', chunk => {
    pending = Buffer.concat([pending, chunk]);
    while (pending.length >= 4) {
      const length = pending.readUIntLE(0, 3);
      if (pending.length < length + 4) break;
      server.write(length < 0xffffff ? rewritePacket(pending.subarray(0, length + 4)) : pending.subarray(0, length + 4));
      pending = pending.subarray(length + 4);
    }
  });
  server.pipe(client);
  client.on('error', () => server.destroy());
  server.on('error', () => client.destroy());
  client.on('close', () => server.end());
  server.on('close', () => client.end());
}).listen(listenPort, '127.0.0.1');
