/*
 * Wraps the DynamoDB client held by the main WPF window in static helpers that read, create,
 * update, replace and delete table items, and one that takes the highest or lowest integer
 * attribute from fetched documents. Every method first reads the shared client from the cached
 * main window and stops with a user notification when it is null. The write helpers call
 * CheckTableItemExist before sending a request: updates, replaces and deletes need the item to
 * exist, and AddTableItem needs it to be absent. Keys are built as string (S) or number (N)
 * attributes from a "string" or "number" type argument. Errors are written to the console and
 * shown through the window's HandleNotification on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DocumentModel;
using Amazon.DynamoDBv2.Model;
using Amazon.CognitoIdentity;
using Amazon.CognitoIdentityProvider;
using Amazon.Extensions.CognitoAuthentication;
using Amazon;
using System.Dynamic;
using Renci.SshNet;
using System.Windows;
using System.Windows.Input;
using System.Net.Http;
using System.Security.Cryptography;
using System.Net.Http.Headers;

namespace Centurion_v1._0.Centurion.Infrastructure
{
    public class AWSConnector
    {
        /// <summary>
        /// Read once, when the class is first used, so the application's main window must already
        /// be set and be a MainWindow by then; otherwise the cast yields null and any access to
        /// client throws. Every method gets the DynamoDB client from this field, so replacing or
        /// clearing mainWindow.client affects all later calls.
        /// </summary>
        static MainWindow mainWindow = Application.Current.MainWindow as MainWindow;

        /// <summary>
        /// Reads one item by its partition key and turns the attribute map into a Document. It
        /// returns null when there is no client, when primaryVariableType is neither "string" nor
        /// "number", when no item matches, and when DynamoDB throws. So a null result alone does
        /// not tell the caller which case happened. Only the unknown-type case gives no
        /// notification.
        /// </summary>
        public static async Task<Document> FetchTableItem(
            string tableName,
            string primaryVariableName, 
            string primaryVariableValue, 
            string primaryVariableType)
        {
            // The same client guard opens every public method here. A null client means no request
            // can be sent, so the user is told and the method returns its empty result at once.
            if (mainWindow.client == null)
            {
                // HandleNotification touches window UI, so it runs through the window's
                // Dispatcher. This matters most after an awaited call with ConfigureAwait(false),
                // whose continuation may run on a thread-pool thread.
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Chyba clienta. Prosím odhlaste se.");
                });

                return null;
            }

            GetItemRequest request = null;

            // The type string picks the DynamoDB key type. For example, "number" with value "42"
            // sends { N = "42" }, while "string" with "42" sends { S = "42" }. DynamoDB treats
            // these as different keys, so the type must match the table's key schema.
            switch (primaryVariableType)
            {
                case "string":
                    request = new GetItemRequest
                    {
                        TableName = tableName,
                        Key = new Dictionary<string, AttributeValue>
                        {
                            { primaryVariableName, new AttributeValue { S = primaryVariableValue } }
                        }
                    };
                    break;
                case "number":
                    request = new GetItemRequest
                    {
                        TableName = tableName,
                        Key = new Dictionary<string, AttributeValue>
                        {
                            { primaryVariableName, new AttributeValue { N = primaryVariableValue } }
                        }
                    };
                    break;
                // Any other type string, including a differently cased "String", returns null
                // before any request is sent.
                default:
                    return null;
            }

            try
            {
                // Attempt to fetch the item from the DynamoDB table
                var response = await mainWindow.client.GetItemAsync(request).ConfigureAwait(false);

                // Process the response as needed
                if (response.IsItemSet)
                {
                    // IsItemSet is true only when DynamoDB returned an item, so FromAttributeMap
                    // always gets a real attribute map here.
                    var doc = Document.FromAttributeMap(response.Item);
                    return doc;
                }
                else
                {
                    // A missing item is shown to the user as a profile that was not found, so this
                    // helper is used to load the logged-in user's record.
                    mainWindow.Dispatcher.Invoke(() =>
                    {
                        mainWindow.HandleNotification("Error", "Profil nenalezen - Zkuste se přihlásit znovu.");
                    });

                    return null;
                }
            }
            catch (AmazonDynamoDBException ex)
            {
                // Only AmazonDynamoDBException is caught. Other failures, such as network errors
                // raised as different exception types, reach the caller through the returned task.
                Console.WriteLine("Exception occurred: " + ex.Message);

                // Handle exceptions and display error messages as needed
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: FetchUserInfo - " + ex.Message);
                });

                return null;
            }
        }

        /// <summary>
        /// Reads every record in the table, scan page after scan page. Returns null, not an empty
        /// list, when there are no items, when there is no client and when the call fails.
        /// </summary>
        public static async Task<List<Document>> FetchTableContent(string tableName)
        {
            if (mainWindow.client == null)
            {
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Chyba clienta. Prosím odhlaste se.");
                });

                return null;
            }

            var request = new ScanRequest
            {
                TableName = tableName
            };

            try
            {
                var response = await mainWindow.client.ScanAsync(request).ConfigureAwait(false);
                // items is the first page's own list, and later pages are appended to it in place.
                // The whole result therefore builds up in that one list.
                var items = response.Items;

                // A scan page ends at 1 MB; the next one starts after its last evaluated key.
                while (response.LastEvaluatedKey?.Count > 0)
                {
                    // Setting ExclusiveStartKey on the same request makes the next scan resume
                    // after the last key. For example, a table spread over three pages gives two
                    // more calls, and the loop ends when the third response has no
                    // LastEvaluatedKey. A null key makes the ?. comparison false, which also ends
                    // the loop.
                    request.ExclusiveStartKey = response.LastEvaluatedKey;
                    response = await mainWindow.client.ScanAsync(request).ConfigureAwait(false);
                    items.AddRange(response.Items);
                }

                // An empty table yields null rather than an empty list, so callers must check for
                // null before using the result.
                if (items.Count > 0)
                {
                    List<Document> docList = new List<Document>();

                    foreach (var item in items)
                    {
                        // Each raw attribute map is wrapped as a Document so that callers such as
                        // ProcessInt can read values with AsInt and similar converters.
                        Document doc = Document.FromAttributeMap(item);

                        docList.Add(doc);
                    }

                    return docList;
                }
                else
                {
                    Console.WriteLine("No items found.");

                    return null;
                }
            }
            catch (AmazonDynamoDBException ex)
            {
                Console.WriteLine("Exception occurred: " + ex.Message);

                // Handle exceptions and display error messages as needed
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: FetchTableContent - " + ex.Message);
                });

                return null;
            }
        }

        /// <summary>
        /// Reports whether DescribeTable finds the table. Every failure, including a missing table
        /// (DynamoDB's not-found error derives from AmazonDynamoDBException), is logged and
        /// reported as false without a notification. This lets CreateTable treat false as "go ahead
        /// and create".
        /// </summary>
        private static async Task<bool> CheckTableExists(string tableName)
        {
            if (mainWindow.client == null)
            {
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Chyba clienta. Prosím odhlaste se.");
                });

                return false;
            }

            var request = new DescribeTableRequest
            {
                TableName = tableName
            };

            try
            {
                // Unlike the fetch helpers, the continuation here can run on a thread-pool thread.
                // Nothing after this await touches the UI except console output.
                var response = await mainWindow.client.DescribeTableAsync(request).ConfigureAwait(false);
                var table = response.Table;

                if (table != null)
                {
                    Console.WriteLine("Table exists.");
                    return true;
                }
                else
                {
                    Console.WriteLine("Table does not exist.");
                    return false;
                }
            }
            catch (AmazonDynamoDBException ex)
            {
                Console.WriteLine("Exception occurred: " + ex.Message);
                // No user notification is sent here. CreateTable relies on this to stay quiet when
                // it checks a table that is not there yet.
                return false;
            }
        }

        /// <summary>
        /// Checks for an item with a GetItem call before a write. It returns true only when the
        /// response holds the key attribute with a value of the requested kind: S for "string" and
        /// N for "number". An unknown type returns false without a request. Every guarded writer in
        /// this class calls it, so each write costs one extra read.
        /// </summary>
        private static async Task<bool> CheckTableItemExist(
            string tableName, 
            string primaryVariableName, 
            string primaryVariableValue, 
            string primaryVariableType)
        {

            if (mainWindow.client == null)
            {
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Chyba clienta. Prosím odhlaste se.");
                });

                return false;
            }

            GetItemRequest request = null;

            switch (primaryVariableType)
            {
                case "string":
                    request = new GetItemRequest
                    {
                        TableName = tableName,
                        Key = new Dictionary<string, AttributeValue>
                        {
                            { primaryVariableName, new AttributeValue { S = primaryVariableValue } }
                        }
                    };

                    try
                    {
                        // These awaits have no ConfigureAwait(false), so when called from the UI
                        // thread the continuation comes back to that thread. Reading
                        // mainWindow.client right after is then done on the UI thread.
                        var response = await mainWindow.client.GetItemAsync(request);

                        if (response.Item != null)
                        {
                            // Checking the key attribute, not just that Item is non-null, also
                            // covers a response whose Item map is empty. Such a map has no key
                            // attribute, so the method returns false.
                            if (response.Item.ContainsKey(primaryVariableName) && response.Item[primaryVariableName].S != null)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            Console.WriteLine("Item not found.");
                            return false;
                        }
                    }
                    catch (AmazonDynamoDBException ex)
                    {
                        Console.WriteLine("Exception occurred: " + ex.Message);

                        // Handle exceptions and display error messages as needed
                        mainWindow.Dispatcher.Invoke(() =>
                        {
                            mainWindow.HandleNotification("Error", "Error: CheckTableItemExists - " + ex.Message);
                        });

                        return true;
                    }

                // Same check as the string case. The key is sent as N and the returned key must
                // have an N value.
                case "number":
                    request = new GetItemRequest
                    {
                        TableName = tableName,
                        Key = new Dictionary<string, AttributeValue>
                        {
                            { primaryVariableName, new AttributeValue { N = primaryVariableValue } }
                        }
                    };

                    try
                    {
                        var response = await mainWindow.client.GetItemAsync(request);

                        if (response.Item != null)
                        {
                            if (response.Item.ContainsKey(primaryVariableName) && response.Item[primaryVariableName].N != null)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            Console.WriteLine("Item not found.");
                            return false;
                        }
                    }
                    catch (AmazonDynamoDBException ex)
                    {
                        Console.WriteLine("Exception occurred: " + ex.Message);

                        // Handle exceptions and display error messages as needed
                        mainWindow.Dispatcher.Invoke(() =>
                        {
                            mainWindow.HandleNotification("Error", "Error: CheckTableItemExists - " + ex.Message);
                        });

                        return true;
                    }

                // With an unknown type no lookup is made. Callers that need the item to exist stop
                // with a not-found notification, and AddTableItem goes on to its put.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Creates a table whose single partition key is a string attribute named primaryKey, with
        /// 5 read and 5 write capacity units. It does nothing when CheckTableExists reports true,
        /// and it does not return the table description.
        /// </summary>
        public static async Task CreateTable(string tableName, string primaryKey)
        {
            if (mainWindow.client == null)
            {
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Chyba clienta. Prosím odhlaste se.");
                });

                return;
            }

            // Any error from the existence check reads as "absent", so creation is then attempted
            // and a failure is reported like the other errors.
            if (await CheckTableExists(tableName))
            {
                Console.WriteLine("Table already exists. Creation aborted.");
                return;
            }

            // Only the key attribute is declared in AttributeDefinitions. DynamoDB only accepts
            // attributes that take part in a key schema, and all other item attributes need no
            // definition.
            var request = new CreateTableRequest
            {
                TableName = tableName,
                AttributeDefinitions = new List<AttributeDefinition>
                {
                    new AttributeDefinition
                    {
                        // The key type is fixed to string. Tables made here must therefore be
                        // addressed with primaryVariableType "string" in the item helpers.
                        AttributeName = primaryKey,
                        AttributeType = ScalarAttributeType.S // S represents String type
                    }
                },
                KeySchema = new List<KeySchemaElement>
                {
                    new KeySchemaElement
                    {
                        AttributeName = primaryKey,
                        KeyType = KeyType.HASH // HASH represents the partition key
                    }
                },
                ProvisionedThroughput = new ProvisionedThroughput
                {
                    ReadCapacityUnits = 5,  // Adjust read capacity as needed
                    WriteCapacityUnits = 5  // Adjust write capacity as needed
                }
            };

            try
            {
                // DynamoDB returns from CreateTable while the new table is still being created.
                // Item calls made right after this returns can fail until the table becomes
                // active.
                await mainWindow.client.CreateTableAsync(request);
                Console.WriteLine("Table created successfully!");
            }
            catch (AmazonDynamoDBException ex)
            {
                // Creation errors, such as a name that is already taken, are shown to the user.
                Console.WriteLine("Error creating table: " + ex.Message);

                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: CreateTable - " + ex.Message);
                });
            }
        }

        /// <summary>
        /// Sets one attribute of an existing item to a boolean. The attribute is created if it is
        /// missing and overwritten whatever its earlier type. Any type other than "number" builds a
        /// string key. An unknown type never gets this far, because the existence check returns
        /// false for it.
        /// </summary>
        public static async Task ModifyTableItemBool(
            string tableName, 
            string primaryVariableName,
            string primaryVariableId, 
            string attributeName,
            bool newValue,
            string primaryVariableType)
        {
            if (mainWindow.client == null)
            {
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Chyba clienta. Prosím odhlaste se.");
                });

                return;
            }

            // A missing item, an unknown key type or a lookup that finds no matching key all end
            // here with a not-found notification and no update.
            if (!await CheckTableItemExist(tableName, primaryVariableName, primaryVariableId, primaryVariableType))
            {
                // Item doesn't exist, handle the error
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Prompt for item " + primaryVariableId + " doesn't exists");
                });

                return;
            }

            // The key follows primaryVariableType, as in the existence check above.
            var request = new UpdateItemRequest
            {
                TableName = tableName,
                Key = new Dictionary<string, AttributeValue>
                {
                    { primaryVariableName, primaryVariableType == "number" ? new AttributeValue { N = primaryVariableId } : new AttributeValue { S = primaryVariableId } }
                },
                UpdateExpression = "SET " + attributeName + " = :newValue",
                ExpressionAttributeValues = new Dictionary<string, AttributeValue>
                {
                    { ":newValue", new AttributeValue { BOOL = newValue } }
                }
            };

            try
            {
                // attributeName is placed directly into the update expression. It must therefore
                // be a plain top-level name that is valid in an expression: a dot would address a
                // nested path, and a name that clashes with a DynamoDB reserved word is rejected
                // and reported through the catch below.
                await mainWindow.client.UpdateItemAsync(request);
            }
            catch (AmazonDynamoDBException ex)
            {
                Console.WriteLine("Exception occurred: " + ex.Message);

                // Handle exceptions and display error messages as needed
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: ModifyTableItemBool - " + ex.Message);
                });
            }
        }

        /// <summary>
        /// Sets one attribute of an existing item to a string value. It follows the same guard
        /// steps as ModifyTableItemBool, then builds the key from the type argument in a switch.
        /// The attribute name again goes into the expression as is.
        /// </summary>
        public static async Task ModifyTableItemString(
            string tableName, 
            string primaryVariableName,
            string primaryVariableId, 
            string attributeName,
            string newValue,
            string primaryVariableType)
        {
            if (mainWindow.client == null)
            {
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Chyba clienta. Prosím odhlaste se.");
                });

                return;
            }

            if (!await CheckTableItemExist(tableName, primaryVariableName, primaryVariableId, primaryVariableType))
            {
                // Item doesn't exist, handle the error
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Prompt for item " + primaryVariableId + " doesn't exists");

                });

                return;
            }

            UpdateItemRequest request = null;

            // The two branches differ only in the key's kind. In both of them the new value is
            // written as a string (S) attribute.
            switch (primaryVariableType)
            {
                case "string":
                    request = new UpdateItemRequest
                    {
                        TableName = tableName,
                        Key = new Dictionary<string, AttributeValue>
                        {
                            { primaryVariableName, new AttributeValue { S = primaryVariableId } }
                        },
                        UpdateExpression = "SET " + attributeName + " = :newValue",
                        ExpressionAttributeValues = new Dictionary<string, AttributeValue>
                        {
                            { ":newValue", new AttributeValue { S = newValue } }
                        }
                    };
                    break;
                case "number":
                    request = new UpdateItemRequest
                    {
                        TableName = tableName,
                        Key = new Dictionary<string, AttributeValue>
                        {
                            { primaryVariableName, new AttributeValue { N = primaryVariableId } }
                        },
                        UpdateExpression = "SET " + attributeName + " = :newValue",
                        ExpressionAttributeValues = new Dictionary<string, AttributeValue>
                        {
                            { ":newValue", new AttributeValue { S = newValue } }
                        }
                    };
                    break;
                default:
                    return;
            }

            try
            {
                await mainWindow.client.UpdateItemAsync(request);
            }
            catch (AmazonDynamoDBException ex)
            {
                Console.WriteLine("Exception occurred: " + ex.Message);

                // Handle exceptions and display error messages as needed
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: ModifyTableItemString - " + ex.Message);
                });
            }
        }

        /// <summary>
        /// Appends the given elements to the end of a list attribute on an existing item using
        /// list_append. For example, a stored list [a, b] and newValue [c] become [a, b, c]. The
        /// attribute must already hold a list. If it does not, DynamoDB rejects the update and the
        /// catch below reports it.
        /// </summary>
        public static async Task ModifyTableItemListAdd(
            string tableName, 
            string primaryVariableName, 
            string primaryVariableId,
            string attributeName, 
            List<AttributeValue> newValue,
            string primaryVariableType)
        {
            if (mainWindow.client == null)
            {
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Chyba clienta. Prosím odhlaste se.");
                });

                return;
            }

            if (!await CheckTableItemExist(tableName, primaryVariableName, primaryVariableId, primaryVariableType))
            {
                // Item doesn't exist, handle the error
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Prompt for item " + primaryVariableId + " doesn't exists");
                });

                return;
            }

            UpdateItemRequest request = null;

            // Existing elements come first in list_append(attr, :newValue), so new elements go at
            // the end. Swapping the two arguments would put them at the front instead.
            switch (primaryVariableType)
            {
                case "string":
                    request = new UpdateItemRequest
                    {
                        TableName = tableName,
                        Key = new Dictionary<string, AttributeValue>
                        {
                            { primaryVariableName, new AttributeValue { S = primaryVariableId } }
                        },
                        UpdateExpression = "SET " + attributeName + " = list_append(" + attributeName + ", :newValue)",
                        ExpressionAttributeValues = new Dictionary<string, AttributeValue>
                        {
                            { ":newValue", new AttributeValue { L = newValue } }
                        }
                    };
                    break;
                case "number":
                    request = new UpdateItemRequest
                    {
                        TableName = tableName,
                        Key = new Dictionary<string, AttributeValue>
                        {
                            { primaryVariableName, new AttributeValue { N = primaryVariableId } }
                        },
                        UpdateExpression = "SET " + attributeName + " = list_append(" + attributeName + ", :newValue)",
                        ExpressionAttributeValues = new Dictionary<string, AttributeValue>
                        {
                            { ":newValue", new AttributeValue { L = newValue } }
                        }
                    };
                    break;
                default:
                    return;
            }

            try
            {
                await mainWindow.client.UpdateItemAsync(request);
            }
            catch (AmazonDynamoDBException ex)
            {
                Console.WriteLine("Exception occurred: " + ex.Message);

                // Handle exceptions and display error messages as needed
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: ModifyTableItemString - " + ex.Message);
                });
            }
        }


        /// <summary>
        /// Overwrites a list attribute on an existing item with newValue. An empty newValue is
        /// handed to ModifyTableItemListEmpty, so the stored attribute becomes an empty list rather
        /// than being left as it was.
        /// </summary>
        public static async Task ModifyTableItemListReplace(
            string tableName, 
            string primaryVariableName,
            string primaryVariableId, 
            string attributeName, 
            List<AttributeValue> newValue,
            string primaryVariableType)
        {
            if (mainWindow.client == null)
            {
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Chyba clienta. Prosím odhlaste se.");
                });

                return;
            }

            if (!await CheckTableItemExist(tableName, primaryVariableName, primaryVariableId, primaryVariableType))
            {
                // Item doesn't exist, handle the error
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Prompt for item " + primaryVariableId + " doesn't exists");
                });

                return;
            }

            // An AttributeValue whose L is an empty list is not marked as a list by the SDK unless
            // IsLSet is set. So the empty case goes to the helper that sets that flag.
            if (!newValue.Any())
            {
                // The delegate runs its own client and existence checks again, so an empty replace
                // makes two lookups before the update.
                await ModifyTableItemListEmpty(tableName, primaryVariableName, primaryVariableId, attributeName, primaryVariableType);

                return;
            }

            UpdateItemRequest request = null;

            switch (primaryVariableType)
            {
                case "string":
                    request = new UpdateItemRequest
                    {
                        TableName = tableName,
                        Key = new Dictionary<string, AttributeValue>
                        {
                            { primaryVariableName, new AttributeValue { S = primaryVariableId } }
                        },
                        UpdateExpression = "SET " + attributeName + " = :newValue",
                        ExpressionAttributeValues = new Dictionary<string, AttributeValue>
                        {
                            { ":newValue", new AttributeValue { L = newValue } }
                        }
                    };
                    break;
                case "number":
                    request = new UpdateItemRequest
                    {
                        TableName = tableName,
                        Key = new Dictionary<string, AttributeValue>
                        {
                            { primaryVariableName, new AttributeValue { N = primaryVariableId } }
                        },
                        UpdateExpression = "SET " + attributeName + " = :newValue",
                        ExpressionAttributeValues = new Dictionary<string, AttributeValue>
                        {
                            { ":newValue", new AttributeValue { L = newValue } }
                        }
                    };
                    break;
                default:
                    return;
            }

            try
            {
                await mainWindow.client.UpdateItemAsync(request);
            }
            catch (AmazonDynamoDBException ex)
            {
                Console.WriteLine("Exception occurred: " + ex.Message);

                // Handle exceptions and display error messages as needed
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: ModifyTableItemListReplace - " + ex.Message);
                });
            }
        }

        /// <summary>
        /// Sets a list attribute on an existing item to an empty list. It has the same guard and
        /// key steps as the other list helpers, and ModifyTableItemListReplace calls it for an
        /// empty input.
        /// </summary>
        public static async Task ModifyTableItemListEmpty(
            string tableName, 
            string primaryVariableName,
            string primaryVariableId, 
            string attributeName,
            string primaryVariableType)
        {
            if (mainWindow.client == null)
            {
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Chyba clienta. Prosím odhlaste se.");
                });

                return;
            }

            if (!await CheckTableItemExist(tableName, primaryVariableName, primaryVariableId, primaryVariableType))
            {
                // Item doesn't exist, handle the error
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Prompt for item " + primaryVariableId + " doesn't exists");

                });

                return;
            }

            UpdateItemRequest request = null;

            switch (primaryVariableType)
            {
                // IsLSet = true with no elements makes the SDK send an empty list ("L": []). An
                // AttributeValue with nothing set would not say which type it holds, so the
                // request would not carry an empty list.
                case "string":
                    request = new UpdateItemRequest
                    {
                        TableName = tableName,
                        Key = new Dictionary<string, AttributeValue>
                        {
                            { primaryVariableName, new AttributeValue { S = primaryVariableId } }
                        },
                        UpdateExpression = "SET " + attributeName + " = :emptyList",
                        ExpressionAttributeValues = new Dictionary<string, AttributeValue>
                        {
                            { ":emptyList", new AttributeValue { IsLSet = true } }
                        }
                    };
                    break;
                case "number":
                    request = new UpdateItemRequest
                    {
                        TableName = tableName,
                        Key = new Dictionary<string, AttributeValue>
                        {
                            { primaryVariableName, new AttributeValue { N = primaryVariableId } }
                        },
                        UpdateExpression = "SET " + attributeName + " = :emptyList",
                        ExpressionAttributeValues = new Dictionary<string, AttributeValue>
                        {
                            { ":emptyList", new AttributeValue { IsLSet = true } }
                        }
                    };
                    break;
                default:
                    return;
            }

            try
            {
                await mainWindow.client.UpdateItemAsync(request);
            }
            catch (AmazonDynamoDBException ex)
            {
                Console.WriteLine("Exception occurred: " + ex.Message);

                // Handle exceptions and display error messages as needed
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: ModifyTableItemMapEmpty - " + ex.Message);
                });
            }
        }

        /// <summary>
        /// Replaces a whole existing item with itemData through PutItem. Attributes missing from
        /// itemData are removed from the stored item.
        /// </summary>
        public static async Task ModifyTableItem(
            string tableName,
            Dictionary<string, AttributeValue> itemData,
            string primaryVariableName,
            string primaryVariableId,
            string primaryVariableType
            )
        {
            if (mainWindow.client == null)
            {
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Chyba clienta. Prosím odhlaste se.");
                });

                return;
            }

            if (!await CheckTableItemExist(tableName, primaryVariableName, primaryVariableId, primaryVariableType))
            {
                // Item doesn't exist, handle the error
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Prompt for item " + primaryVariableId + " doesn't exist.");
                });

                return;
            }

            // PutItem finds the target by the key attributes inside itemData, not by
            // primaryVariableId. The existence check only proves that primaryVariableId exists, so
            // itemData must carry that same key for the put to replace that item.
            var request = new PutItemRequest
            {
                TableName = tableName,
                Item = itemData
            };

            try
            {
                await mainWindow.client.PutItemAsync(request);
            }
            catch (AmazonDynamoDBException ex)
            {
                Console.WriteLine("Exception occurred: " + ex.Message);

                // Handle exceptions and display error messages as needed
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: AddTableItem - " + ex.Message);

                });
            }
        }

        /// <summary>
        /// Overwrites a map attribute on an existing item with newValue, stored as a DynamoDB map
        /// (M). An empty dictionary is handed to ModifyTableItemMapEmpty, so the stored attribute
        /// becomes an empty map.
        /// </summary>
        public static async Task ModifyTableItemMapReplace(
            string tableName, 
            string primaryVariableName,
            string primaryVariableId, 
            string attributeName, 
            Dictionary<string, AttributeValue> newValue,
            string primaryVariableType)
        {
            if (mainWindow.client == null)
            {
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Chyba clienta. Prosím odhlaste se.");
                });

                return;
            }

            if (!await CheckTableItemExist(tableName, primaryVariableName, primaryVariableId, primaryVariableType))
            {
                // Item doesn't exist, handle the error
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Prompt for item " + primaryVariableId + " doesn't exists");
                });
                return;
            }

            // An empty M dictionary is not marked as a map by the SDK without IsMSet. This branch
            // sends such values through the helper that sets it, which repeats the client and
            // existence checks.
            if (!newValue.Any())
            {
                await ModifyTableItemMapEmpty(tableName, primaryVariableName, primaryVariableId, attributeName, primaryVariableType);

                return;
            }

            UpdateItemRequest request = null;

            switch (primaryVariableType)
            {
                case "string":
                    request = new UpdateItemRequest
                    {
                        TableName = tableName,
                        Key = new Dictionary<string, AttributeValue>
                        {
                            { primaryVariableName, new AttributeValue { S = primaryVariableId } }
                        },
                        UpdateExpression = "SET " + attributeName + " = :newValue",
                        ExpressionAttributeValues = new Dictionary<string, AttributeValue>
                        {
                            { ":newValue", new AttributeValue { M = newValue } }
                        }
                    };
                    break;
                case "number":
                    request = new UpdateItemRequest
                    {
                        TableName = tableName,
                        Key = new Dictionary<string, AttributeValue>
                        {
                            { primaryVariableName, new AttributeValue { N = primaryVariableId } }
                        },
                        UpdateExpression = "SET " + attributeName + " = :newValue",
                        ExpressionAttributeValues = new Dictionary<string, AttributeValue>
                        {
                            { ":newValue", new AttributeValue { M = newValue } }
                        }
                    };
                    break;
                default:
                    return;
            }

            try
            {
                await mainWindow.client.UpdateItemAsync(request);
            }
            catch (AmazonDynamoDBException ex)
            {
                Console.WriteLine("Exception occurred: " + ex.Message);

                // Handle exceptions and display error messages as needed
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: ModifyTableItemMapReplace - " + ex.Message);

                });
            }
        }

        /// <summary>
        /// Sets a map attribute on an existing item to an empty map. Its guard and key steps match
        /// ModifyTableItemListEmpty. ModifyTableItemMapReplace calls it when given no entries.
        /// </summary>
        public static async Task ModifyTableItemMapEmpty(
            string tableName, 
            string primaryVariableName,
            string primaryVariableId, 
            string attributeName,
            string primaryVariableType)
        {
            if (mainWindow.client == null)
            {
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Chyba clienta. Prosím odhlaste se.");
                });

                return;
            }

            if (!await CheckTableItemExist(tableName, primaryVariableName, primaryVariableId, primaryVariableType))
            {
                // Item doesn't exist, handle the error
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Prompt for item " + primaryVariableId + " doesn't exists");

                });

                return;
            }

            UpdateItemRequest request = null;

            // IsMSet = true with no entries makes the SDK send an empty map ("M": {}). This is the
            // map version of the IsLSet step in ModifyTableItemListEmpty.
            switch (primaryVariableType)
            {
                case "string":
                    request = new UpdateItemRequest
                    {
                        TableName = tableName,
                        Key = new Dictionary<string, AttributeValue>
                        {
                            { primaryVariableName, new AttributeValue { S = primaryVariableId } }
                        },
                        UpdateExpression = "SET " + attributeName + " = :emptyMap",
                        ExpressionAttributeValues = new Dictionary<string, AttributeValue>
                        {
                            { ":emptyMap", new AttributeValue { IsMSet = true } }
                        }
                    };
                    break;
                case "number":
                    request = new UpdateItemRequest
                    {
                        TableName = tableName,
                        Key = new Dictionary<string, AttributeValue>
                        {
                            { primaryVariableName, new AttributeValue { N = primaryVariableId } }
                        },
                        UpdateExpression = "SET " + attributeName + " = :emptyMap",
                        ExpressionAttributeValues = new Dictionary<string, AttributeValue>
                        {
                            { ":emptyMap", new AttributeValue { IsMSet = true } }
                        }
                    };
                    break;
                default:
                    return;
            }

            try
            {
                await mainWindow.client.UpdateItemAsync(request);
            }
            catch (AmazonDynamoDBException ex)
            {
                Console.WriteLine("Exception occurred: " + ex.Message);

                // Handle exceptions and display error messages as needed
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: ModifyTableItemMapEmpyty - " + ex.Message);
                });
            }
        }

        /// <summary>
        /// Writes a new item with PutItem, but only after CheckTableItemExist reports that no item
        /// has primaryVariableId as its key. itemData must hold the key attributes itself, since
        /// the put reads its key from there.
        /// </summary>
        public static async Task AddTableItem(
            string tableName, 
            Dictionary<string, AttributeValue> itemData,
            string primaryVariableName, 
            string primaryVariableId,
            string primaryVariableType)
        {
            if (mainWindow.client == null)
            {
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Chyba clienta. Prosím odhlaste se.");
                });

                return;
            }

            // The logic here is the reverse of the other guarded writers: a true result stops the
            // add with an "already exists" notification, and false goes on to the put.
            if (await CheckTableItemExist(tableName, primaryVariableName, primaryVariableId, primaryVariableType))
            {
                // Item already exists, handle the error
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Prompt for item " + primaryVariableId + " already exists");
                });

                return;
            }

            // PutItem itself does not refuse existing keys. The check above is the only thing
            // stopping this call from overwriting an item that has the same key.
            var request = new PutItemRequest
            {
                TableName = tableName,
                Item = itemData
            };

            try
            {
                await mainWindow.client.PutItemAsync(request);
            }
            catch (AmazonDynamoDBException ex)
            {
                Console.WriteLine("Exception occurred: " + ex.Message);

                // Handle exceptions and display error messages as needed
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: AddTableItem - " + ex.Message);
                });
            }
        }

        /// <summary>
        /// Overwrites an existing item with itemData. Its steps are the same as ModifyTableItem: a
        /// client guard, an existence check by primaryVariableId, then a full PutItem that takes
        /// its key from itemData.
        /// </summary>
        public static async Task ReplaceTableItem(
            string tableName,
            Dictionary<string, AttributeValue> itemData,
            string primaryVariableName,
            string primaryVariableId,
            string primaryVariableType)
        {
            if (mainWindow.client == null)
            {
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Chyba clienta. Prosím odhlaste se.");
                });

                return;
            }

            if (!await CheckTableItemExist(tableName, primaryVariableName, primaryVariableId, primaryVariableType))
            {
                // Item doesn't exist, handle the error
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Prompt for item " + primaryVariableId + " doesn't exists");
                });

                return;
            }

            // The item is written exactly as given. Attributes left out of itemData do not survive
            // the put.
            var request = new PutItemRequest
            {
                TableName = tableName,
                Item = itemData
            };

            try
            {
                await mainWindow.client.PutItemAsync(request);
            }
            catch (AmazonDynamoDBException ex)
            {
                Console.WriteLine("Exception occurred: " + ex.Message);

                // Handle exceptions and display error messages as needed
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: ReplaceTableItem - " + ex.Message);
                });
            }
        }

        /// <summary>
        /// Deletes an existing item by its partition key after the existence check. A missing item
        /// or an unknown type gets a not-found notification instead of a request.
        /// </summary>
        public static async Task DeleteTableItem(
            string tableName, 
            string primaryVariableName, 
            string primaryVariableId,
            string primaryVariableType)
        {
            if (mainWindow.client == null)
            {
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Chyba clienta. Prosím odhlaste se.");
                });

                return;
            }

            if (!await CheckTableItemExist(tableName, primaryVariableName, primaryVariableId, primaryVariableType))
            {
                // Item doesn't exist, handle the error
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: Prompt for item " + primaryVariableId + " doesn't exist.");
                });

                return;
            }

            DeleteItemRequest request = null;

            // This switch is never reached with an unknown type, because the existence check
            // already returned false for it. The default branch only makes the switch complete.
            switch (primaryVariableType)
            {
                case "string":
                    request = new DeleteItemRequest
                    {
                        TableName = tableName,
                        Key = new Dictionary<string, AttributeValue>
                        {
                            { primaryVariableName, new AttributeValue { S = primaryVariableId } }
                        }
                    };
                    break;
                case "number":
                    request = new DeleteItemRequest
                    {
                        TableName = tableName,
                        Key = new Dictionary<string, AttributeValue>
                        {
                            { primaryVariableName, new AttributeValue { N = primaryVariableId } }
                        }
                    };
                    break;
                default:
                    return;
            }

            try
            {
                // DeleteItem only needs the key. Any other attributes of the item are removed with
                // it.
                await mainWindow.client.DeleteItemAsync(request);
            }
            catch (AmazonDynamoDBException ex)
            {
                Console.WriteLine("Exception occurred: " + ex.Message);

                // Handle exceptions and display error messages as needed
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "Error: RemoveTableItem - " + ex.Message);
                });
            }
        }

        /// <summary>
        /// Returns the largest or smallest integer value of one attribute across the given
        /// documents, for example documents as returned by FetchTableContent. Each document's value
        /// is read with AsInt. A null list gives 0, and so does any action other than "highest" or
        /// "lowest".
        /// </summary>
        public static int ProcessInt(List<Document> documents, string attributeName, string action)
        {
            // Check if the document list is null
            if (documents == null)
            {
                // FetchTableContent returns null for an empty table or a failed scan. Its result
                // can therefore be passed here directly and yields 0 in those cases.
                return 0;
            }

            // Process the attribute value based on the specified action
            int result = 0;
            // The action is lower-cased before matching, so "Highest" and "HIGHEST" both pick the
            // maximum. A null action throws here, because the null check above covers only the
            // document list.
            switch (action.ToLower())
            {
                case "highest":
                    // For example, values 3, 7 and 5 give 7 here, and "lowest" gives 3. Every
                    // document must have the attribute with an integer-convertible value for the
                    // lookup to succeed.
                    result = documents.Max(doc => doc[attributeName].AsInt());
                    break;
                case "lowest":
                    result = documents.Min(doc => doc[attributeName].AsInt());
                    break;
                // An unknown action gives 0, the same value as a null list. The caller cannot tell
                // these apart from a real result of 0.
                default:
                    // If the action is not recognized, return the default value
                    result = 0;
                    break;
            }

            return result;
        }
    }
}
