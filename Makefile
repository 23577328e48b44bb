# Builds the C stand-ins (stubs/*.c) and every .NET part into bin/, and runs the tests under Mono.
OUT = bin
NUGET ?= $(or $(NUGET_PACKAGES),$(HOME)/.nuget/packages)
DEVICES = KScanbar M3MobileImager BTEAPIdll CFReader WWANLib

build: $(OUT)/libcoredll.so $(DEVICES:%=$(OUT)/lib%.so)
	dotnet build project.slnx

$(OUT)/libcoredll.so: stubs/coredll.c
	mkdir -p $(OUT)
	gcc -Wall -shared -fPIC -o $@ $< -Wl,-soname,libcoredll.so -lpthread

$(OUT)/lib%.so: stubs/%.c $(OUT)/libcoredll.so
	gcc -Wall -shared -fPIC -o $@ $< -L$(OUT) -lcoredll -Wl,-rpath,'$$ORIGIN' -lpthread $(LIBS)

$(OUT)/libCFReader.so: LIBS = -lcrypto

test: build
	xvfb-run -a -s "-screen 0 1280x1024x24 -noreset" mono $(NUGET)/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe $(OUT)/Tests.dll -noshadow

.PHONY: build test
