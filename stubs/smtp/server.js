// Stand-in for the mail server the program's error mail (sendMail) goes to: SMTP on 127.0.0.1, spoken by the
// npm package smtp-server, with STARTTLS (key and certificate made by start.sh) and login. Every login is
// accepted; each message received is written, as received, into MAIL_DIR.
'use strict';
const fs = require('fs');
const path = require('path');
const { SMTPServer } = require('smtp-server');

const mailDir = process.env.MAIL_DIR;
const port = Number(process.env.SMTP_PORT || 2525);

new SMTPServer({
  key: fs.readFileSync(process.env.SMTP_KEY),
  cert: fs.readFileSync(process.env.SMTP_CERT),
  // Mono's SmtpClient starts TLS 1.0, with SHA-1 signatures
  minVersion: 'TLSv1',
  ciphers: 'DEFAULT:@SECLEVEL=0',
  authMethods: ['PLAIN', 'LOGIN'],
  onAuth(auth, session, callback) {
    callback(null, { user: auth.username });
  },
  onData(stream, session, callback) {
    const chunks = [];
    stream.on('data', chunk => chunks.push(chunk));
    stream.on('end', () => {
      fs.writeFileSync(path.join(mailDir, Date.now() + '-' + session.id + '.eml'), Buffer.concat(chunks));
      callback();
    });
  }
}).on('error', error => console.error(error.message)).listen(port, '127.0.0.1');
