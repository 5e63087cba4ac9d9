// Stand-in for the program's Amazon DynamoDB tables (AWSConnector): a dynalite server on 127.0.0.1,
// in memory, with the tables the code reads. The program reaches it through
// AWS_ENDPOINT_URL_DYNAMODB=http://127.0.0.1:<DYNAMODB_PORT>.
const dynalite = require('dynalite')

const env = process.env
const port = +(env.DYNAMODB_PORT || 4567)
const host = env.SERVICES_HOST || '127.0.0.1'
const user = env.SERVICES_USER || 'centurion', password = env.SERVICES_PASSWORD || 'centurion'

// table → [key name, key type], as AWSConnector queries them
const tables = {
  ServerDetails: ['id', 'S'],             // MainWindow.LoadMySQLDetails / LoadSFTPDetails
  EvidenceContactTypes: ['Id', 'S'],      // Centurion/GUI/AddOrderForm
  WorkMachineTypes: ['Id', 'N'],          // Centurion/GUI/AddOrderForm
  Orders: ['Id', 'N'], Users: ['Username', 'S'], Customers: ['CustomerName', 'S'],   // Design/
  News: ['Id', 'N'], AdminNews: ['Id', 'N'], Priorities: ['Id', 'N'], Statuses: ['Id', 'N'],
}
const items = [
  ['ServerDetails', { id: 'MySQL-MariaDB', server: host, user, password, port: env.MYSQL_PORT || '3306' }],
  ['ServerDetails', { id: 'SFTP-NAS', server: host, user, password, port: env.SSH_PORT || '22' }],
]

async function call (action, body) {
  const res = await fetch(`http://127.0.0.1:${port}/`, {
    method: 'POST',
    body: JSON.stringify(body),
    headers: {
      'Content-Type': 'application/x-amz-json-1.0',
      'X-Amz-Target': 'DynamoDB_20120810.' + action,
      'X-Amz-Date': new Date().toISOString().replace(/[-:]|\.\d+/g, ''),
      Authorization: 'AWS4-HMAC-SHA256 Credential=seed/20250101/eu-central-1/dynamodb/aws4_request, SignedHeaders=host, Signature=0',
    },
  })
  if (!res.ok) throw new Error(`${action}: ${await res.text()}`)
}

dynalite({ createTableMs: 0 }).listen(port, '127.0.0.1', async () => {
  for (const [TableName, [name, type]] of Object.entries(tables))
    await call('CreateTable', {
      TableName,
      KeySchema: [{ AttributeName: name, KeyType: 'HASH' }],
      AttributeDefinitions: [{ AttributeName: name, AttributeType: type }],
      BillingMode: 'PAY_PER_REQUEST',
    })
  for (const [TableName, item] of items)
    await call('PutItem', { TableName, Item: Object.fromEntries(Object.entries(item).map(([k, v]) => [k, { S: v }])) })
  console.log(`DynamoDB (dynalite) on 127.0.0.1:${port}: ${Object.keys(tables).join(', ')}`)
})
