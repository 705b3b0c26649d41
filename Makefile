# Builds the kernel32 stand-in, then runs the tests or the example under Mono, with Mono's own
# local-file event log and file registry, and the temp folders, in .run/.
RUN = .run
RUN_ENV = LD_PRELOAD=$(CURDIR)/stubs/libkernel32.so MONO_EVENTLOG_TYPE=local:$(CURDIR)/$(RUN)/eventlog \
	MONO_REGISTRY_PATH=$(CURDIR)/$(RUN)/registry TMPDIR=$(CURDIR)/$(RUN)/tmp

.PHONY: test example

stubs/libkernel32.so: stubs/kernel32.c
	gcc -shared -fPIC -o $@ $<

test: stubs/libkernel32.so
	mkdir -p $(RUN)/eventlog $(RUN)/registry $(RUN)/tmp
	$(RUN_ENV) dotnet test tests

# The example's installation would make its common global settings folder (Mono: /usr/share).
example: stubs/libkernel32.so
	dotnet build example
	mkdir -p $(RUN)/eventlog $(RUN)/registry $(RUN)/tmp /usr/share/tornetec/6f1c2a9e-0b7d-4e35-9a48-52d3c1e8f070
	$(RUN_ENV) mono example/bin/Debug/net48/Example.exe
