/*
 * Stand-in for the card terminal driver hcterm.dll (a vendor's native Windows driver of a payment
 * terminal), built with gcc as libhcterm.so so that Mono loads it for [DllImport("hcterm.dll")].
 * Written from the DllImports and struct layouts of cz.GarviZo.Payments.TerminalSonet.TerminalProxy.
 * It plays the terminal: CardService2Req takes a sale, IsReady reports busy for a short while and
 * then ready, CardService2Rsp fills the response from the request. A sale whose amount is not
 * a positive number of minor units, or whose currency is unknown, is declined; an approved sale
 * gets an authorisation code and an RRN made here from the transaction ID, date and amount.
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <time.h>

#define ANSWER_DELAY_MS 400

typedef struct {
	int32_t currency;
	uint8_t Amount[13];
	uint8_t Align[3];
} TOTALAMOUNT;

typedef struct {
	int32_t refNumber;
	uint8_t CardNumber[20];
	uint32_t Expiration;
	TOTALAMOUNT Amount;
	uint8_t SystemNumber[8];
	uint8_t AuthorizationCode[9];
	uint8_t TranProcFlowFlags;
	uint8_t align[2];
	int32_t LangCode;
	uint8_t VariableSymbol[11];
	uint8_t SpecificSymbol[11];
	uint8_t SequenceNumber[10];
	TOTALAMOUNT AddAmount;
	uint8_t RRN[12];
} CARDSERVICEREQUEST2;

typedef struct {
	uint8_t TransactionFlag;
	uint8_t HostFlag[2];
} RSPCODE;

typedef struct {
	uint8_t CardNumber[20];
	uint32_t Expiration;
	uint8_t Amount[13];
	uint8_t SystemNumber[8];
	uint8_t Invoice[6];
	uint8_t Date[8];
	uint8_t Time[6];
	uint8_t AuthorizationCode[9];
	uint8_t TID[17];
	uint8_t MID[16];
	uint8_t CardName[17];
	uint8_t Line1[41];
	uint8_t Line2[41];
	uint8_t Line3[41];
	uint8_t Line4[41];
	uint8_t ResponseText[21];
	uint8_t CVMFlags;
	uint8_t EMVAID[33];
	uint8_t EMVAPPNAME[18];
	uint8_t VariableSymbol[11];
	uint8_t SpecificSymbol[11];
	uint8_t SequenceNumber[10];
	uint8_t AddAmount[13];
	uint8_t RRN[12];
	uint8_t ResponseCodeExt[4];
	uint8_t ResponseTextExt[64];
} TRANSACTIONINFO;

typedef struct {
	RSPCODE ResponseCode;
	TRANSACTIONINFO Transaction;
} FINANCIALRSP;

typedef struct {
	TOTALAMOUNT Balance;
} LOYALTY_DATA;

typedef struct {
	uint8_t HashCardPAN[20];
	uint32_t EntryMode;
	uint8_t Reserved[232];
} FINANCIALRSPEXT;

typedef struct {
	int32_t currency;
	FINANCIALRSP FinancialRsp;
	LOYALTY_DATA LoyaltyData;
	uint32_t BatchNumber;
	uint8_t PID[8];
	FINANCIALRSPEXT FinancialRspExt;
} CARDSERVICERESPONSE2;

enum { CURRENCY_CZK = 1, CURRENCY_LAST = 7 };
enum { READY_IDLE = 0, READY_DATA = 1, READY_BUSY = 3 };

static int connected;
static int pending;
static long long answer_at_ms;
static CARDSERVICEREQUEST2 request;
static uint32_t batch_number = 1;

static long long now_ms(void)
{
	struct timespec ts;
	clock_gettime(CLOCK_MONOTONIC, &ts);
	return (long long)ts.tv_sec * 1000 + ts.tv_nsec / 1000000;
}

/* Copies a C string into a fixed field without overrunning it. */
static void put_text(uint8_t *field, size_t size, const char *text)
{
	size_t len = strlen(text);
	memcpy(field, text, len < size ? len : size);
}

/* Amount in minor units from the ASCII digits; -1 when the field holds no plain number. */
static long long parse_amount(const uint8_t *digits, size_t size)
{
	long long value = 0;
	size_t i;
	for (i = 0; i < size && digits[i]; i++) {
		if (digits[i] < '0' || digits[i] > '9') return -1;
		value = value * 10 + (digits[i] - '0');
	}
	return i == 0 ? -1 : value;
}

int InitRS232(uint8_t inNum, uint8_t inTimeout, uint32_t inVersion)
{
	(void)inNum; (void)inTimeout; (void)inVersion;
	connected = 1;
	pending = 0;
	return 0;
}

int InitTCP(uint8_t inTimeout, uint32_t inVersion)
{
	(void)inTimeout; (void)inVersion;
	connected = 1;
	pending = 0;
	return 0;
}

int CardService2Req(CARDSERVICEREQUEST2 *inReq)
{
	if (!connected || inReq == NULL) return 1;
	if (pending) return 2;
	request = *inReq;
	pending = 1;
	answer_at_ms = now_ms() + ANSWER_DELAY_MS;
	return 0;
}

int IsReady(void)
{
	if (!pending) return READY_IDLE;
	return now_ms() < answer_at_ms ? READY_BUSY : READY_DATA;
}

int CardService2Rsp(CARDSERVICERESPONSE2 *outRsp)
{
	TRANSACTIONINFO *ti;
	long long amount;
	int32_t currency;
	uint32_t ident;
	time_t t;
	struct tm now;
	char text[65];

	if (!connected || outRsp == NULL) return 1;
	if (!pending || now_ms() < answer_at_ms) return 2;
	pending = 0;

	memset(outRsp, 0, sizeof(*outRsp));
	ti = &outRsp->FinancialRsp.Transaction;

	currency = request.Amount.currency == 0 ? CURRENCY_CZK : request.Amount.currency;
	amount = parse_amount(request.Amount.Amount, sizeof(request.Amount.Amount));
	memcpy(&ident, request.SystemNumber + 4, sizeof(ident));
	t = time(NULL);
	localtime_r(&t, &now);

	outRsp->currency = currency;
	outRsp->BatchNumber = batch_number;
	memcpy(ti->Amount, request.Amount.Amount, sizeof(ti->Amount));
	memcpy(ti->SystemNumber, request.SystemNumber, sizeof(ti->SystemNumber));
	strftime(text, sizeof(text), "%Y%m%d", &now);
	put_text(ti->Date, sizeof(ti->Date), text);
	strftime(text, sizeof(text), "%H%M%S", &now);
	put_text(ti->Time, sizeof(ti->Time), text);
	put_text(ti->TID, sizeof(ti->TID) - 1, "HCTERM01");
	put_text(ti->CardNumber, sizeof(ti->CardNumber) - 1, "************0019");
	put_text(ti->CardName, sizeof(ti->CardName) - 1, "STAND-IN CARD");

	if (amount <= 0 || currency < CURRENCY_CZK || currency > CURRENCY_LAST) {
		outRsp->FinancialRsp.ResponseCode.TransactionFlag = 5;
		put_text(outRsp->FinancialRsp.ResponseCode.HostFlag, 2, "05");
		put_text(ti->ResponseText, sizeof(ti->ResponseText) - 1, "DECLINED");
		put_text(ti->ResponseCodeExt, sizeof(ti->ResponseCodeExt) - 1, "05");
		put_text(ti->ResponseTextExt, sizeof(ti->ResponseTextExt) - 1,
			amount <= 0 ? "Amount not accepted" : "Currency not accepted");
		return 0;
	}

	/* Authorisation code: six base-36 characters of a hash over the ID, amount and time. */
	{
		static const char alphabet[] = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
		uint32_t hash = 2166136261u ^ ident;
		long long mix = amount ^ ((long long)t << 16);
		int i;
		for (i = 0; i < 8; i++) { hash = (hash ^ (uint8_t)(mix >> (i * 8))) * 16777619u; }
		for (i = 0; i < 6; i++) { text[i] = alphabet[hash % 36]; hash /= 36; }
		text[6] = 0;
		put_text(ti->AuthorizationCode, sizeof(ti->AuthorizationCode) - 1, text);
	}
	/* RRN: last digit of the year, day of the year, hour and the transaction number. */
	snprintf(text, sizeof(text), "%01d%03d%02d%06u", now.tm_year % 10, now.tm_yday + 1, now.tm_hour, ident % 1000000u);
	memcpy(ti->RRN, text, sizeof(ti->RRN));
	snprintf(text, sizeof(text), "%06u", ident % 1000000u);
	put_text(ti->Invoice, sizeof(ti->Invoice), text);
	if (request.VariableSymbol[0])
		memcpy(ti->VariableSymbol, request.VariableSymbol, sizeof(ti->VariableSymbol) - 1);
	else {
		snprintf(text, sizeof(text), "%010u", ident);
		put_text(ti->VariableSymbol, sizeof(ti->VariableSymbol) - 1, text);
	}
	snprintf(text, sizeof(text), "APPROVED %06u", ident % 1000000u);
	put_text(ti->ResponseText, sizeof(ti->ResponseText) - 1, text);
	put_text(outRsp->FinancialRsp.ResponseCode.HostFlag, 2, "00");
	put_text(ti->ResponseCodeExt, sizeof(ti->ResponseCodeExt) - 1, "00");
	outRsp->FinancialRsp.ResponseCode.TransactionFlag = 0;
	return 0;
}

void Close(void)
{
	connected = 0;
	pending = 0;
}
